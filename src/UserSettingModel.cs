/*
 * Wraps user-account server calls. Each method builds an optional parameter hash and passes it,
 * with an endpoint path, to the inherited CallApi. In the reply delegate it first turns
 * LoadingShield off and then hands the Boo callback a one-element argument array. Most replies
 * reach the callback unchanged. CallCashExpirations, CallTitle and CallTitleStatus reshape a
 * successful payload, and CallSetImage updates GameModels.user on success. The nested User and
 * Expiration types read reply hashtables into typed fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class UserSettingModel : ServerModel {
	/// <summary>
	/// Each expiration entry is parsed into an Expiration and handed to the callback as one list. A
	/// failed status gives an empty list; an ok reply without "expirations" would throw on arr.Count.
	/// </summary>
	public virtual void CallCashExpirations(Boo.Lang.ICallable callback){
		CallApi("user/cash_expirations", null, delegate(Hashtable data){
			LoadingShield.Off();
			ArrayList arr = CheckStatus(data) ? JSonUtil.GetValue<ArrayList>(data, "expirations") : new ArrayList();
			List<Expiration> expirations = new List<Expiration>();
			for(int i = 0; i < arr.Count; i++)
				expirations.Add(new Expiration(arr[i] as Hashtable));
			callback.Call(new object[]{expirations});
		});
	}
	public virtual void CallChangeEmail(string email, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("email", email);
		CallApi("user/change_email", param, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public virtual void CallRegister(string login, string password, string email, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("login", login);
		param.Add("password", password);
		param.Add("email", email);
		CallApi("user/register", param, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public virtual void CallRestPassword(string email, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("email", email);
		CallApi("user/reset_password", param, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public virtual void CallSetImage(string image, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("image", image);
		CallApi("user/set_image", param, delegate(Hashtable data){
			LoadingShield.Off();
			// The local image is changed only after the server confirms, so a failed call leaves
			// GameModels.user as it was. On failure the callback gets a single null argument
			// instead of the reply.
			if(CheckStatus(data)){
				GameModels.user.Image(image);
				callback.Call(new object[]{data});
			} else {
				callback.Call(new object[1]);
			}
		});
	}
	public virtual void CallTitle(Boo.Lang.ICallable callback){
		CallApi("user/title", null, delegate(Hashtable data){
			LoadingShield.Off();
			// A success passes an int array and a failure passes the raw reply hashtable, so the
			// callback has to check the argument's type before using it.
			if(CheckStatus(data)){
				int[] titles = JSonUtil.ArrayListToIntArr(data["titles"] as ArrayList);
				callback.Call(new object[]{titles});
			} else {
				callback.Call(new object[]{data});
			}
		});
	}
	public virtual void CallTitleStatus(Boo.Lang.ICallable callback){
		CallApi("user/title_status", null, delegate(Hashtable data){
			LoadingShield.Off();
			if(CheckStatus(data)){
				// On success only the nested statuses hashtable is passed on. On failure the raw
				// reply is passed, as in CallTitle.
				Hashtable statuses = data["statuses"] as Hashtable;
				callback.Call(new object[]{statuses});
			} else {
				callback.Call(new object[]{data});
			}
		});
	}
	public virtual void Debug_Delete(string login, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("login", login);
		CallApi("user/delete", param, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public virtual void Debug_CallRegister(string login, string password, string email, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("login", login);
		param.Add("password", password);
		param.Add("email", email);
		CallApi("user/register_debug", param, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public virtual void Debug_CallEnableDebug(string login, Boo.Lang.ICallable callback){
		Hashtable param = new Boo.Lang.Hash();
		param.Add("login", login);
		CallApi("user/enable_debug", param, delegate(Hashtable data){
			LoadingShield.Off();
			callback.Call(new object[]{data});
		});
	}
	public virtual void Main () {
		
	}

	[System.Serializable] public class User{
		public string id;
		public string name;
		public string image;
		/// <summary>
		/// Each field is read by key from one reply hashtable through JSonUtil.GetValue.
		/// </summary>
		public User(Hashtable data){
			this.id = JSonUtil.GetValue<string>(data, "id");
			this.name = JSonUtil.GetValue<string>(data, "name");
			this.image = JSonUtil.GetValue<string>(data, "image");
		}
	}
	[System.Serializable] public class Expiration{
		public System.DateTime date;
		public int cash;
		public Expiration(Hashtable data){
			string datestr = JSonUtil.GetValue<string>(data, "date");
			// ParseExact with this fixed pattern accepts only a four-digit year, two-digit month
			// and two-digit day joined by hyphens. Any other shape, or a null date, throws, and
			// that aborts building the whole expiration list in CallCashExpirations.
			System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("ja-JP", false);
			date = System.DateTime.ParseExact(datestr, "yyyy-MM-dd", provider);
			Debug.Log(date);
			cash = JSonUtil.GetIntValue(data, "cash");
		}
	}
}
