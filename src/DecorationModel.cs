/*
 * Wraps the server's decoration endpoints and turns their Hashtable replies into Decoration
 * objects. CallList fills the master tables GameModels.master.normal_decos and special_decos from
 * the catalogue. CallGround and CallInventory turn user-owned entries into a list, and
 * CallInventory also keeps that list in a cache that GetInventoryCache returns and ClearAllCache
 * empties. Each Call method sends one request and, in its reply handler, switches off
 * LoadingShield before passing the reply or converted data to the Boo callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DecorationModel : ServerModel {
	/// <summary>
	/// The constructor maps only the exact type string "normal" to NORMAL; any other value,
	/// including a missing one, becomes SPECIAL.
	/// </summary>
	public enum DecoType {
		NORMAL,
		SPECIAL
	}

	[System.Serializable]
	public class Decoration {
		public string   id;
		public int 		decoration_id;
		public DecoType type;
		public string   name;
		public int 		width;
		public int 		height;

		protected Decoration( Hashtable data) {
			id   = JSonUtil.GetValue<string>(data, "id");
			decoration_id   = JSonUtil.GetIntValue(data, "decoration_id");

			string type_str = JSonUtil.GetValue<string>(data, "type");
			type = type_str == "normal" ? DecoType.NORMAL : DecoType.SPECIAL;

			name = JSonUtil.GetValue<string>(data, "name");
			width = JSonUtil.GetIntValue(data,    "width");
			height = JSonUtil.GetIntValue(data,    "height");
		}

		/// <summary>
		/// Mutates the caller's hash: the catalogue id is copied to decoration_id and id is
		/// blanked, so a master entry carries only its type id. Hashtable.Add throws if the hash
		/// already has a decoration_id key.
		/// </summary>
		public static Decoration MakeMaster( Hashtable data ) {
			data.Add("decoration_id", data["id"]);
			data["id"] = string.Empty;
			return new Decoration(data);
		}

		public static Decoration MakeUserDeco( Hashtable data ) {
			return new Decoration(data);
		}

		public override string ToString() {
			return "[Decoration] id:"+ this.decoration_id +" type:"+ this.type +" name:"+ this.name +" width:"+ this.width +" height:"+ this.height;
		}
	}

	[System.Serializable]
	public class SpecialDecoration : Decoration {
		public int loc_continent_id;
		public int loc_x;
		public int loc_y;
		public bool is_secret;

		protected SpecialDecoration (Hashtable data) : base(data) {
			this.loc_x = JSonUtil.GetIntValue(data, "loc_x");
			this.loc_y = JSonUtil.GetIntValue(data, "loc_y");    
			this.loc_continent_id = JSonUtil.GetIntValue(data, "loc_continent_id");
			this.is_secret = JSonUtil.GetValue<bool>(data, "is_secret");
		}

		public static new SpecialDecoration MakeMaster( Hashtable data ) {
			data.Add("decoration_id", data["id"]);
			data["id"] = string.Empty;
			return new SpecialDecoration(data);
		}

		/// <summary>
		/// Declared to return Decoration, but the object is a SpecialDecoration, so callers must
		/// cast to reach the location fields.
		/// </summary>
		public static new Decoration MakeUserDeco( Hashtable data ) {
			return new SpecialDecoration(data);
		}

		/// <summary>
		/// Resolves the area from the decoration's continent and x/y position; returns -1 and logs
		/// a warning when the continent id is not in the master continents table.
		/// </summary>
		public virtual int GetAreaID() {
			int area_id;
			if( GameModels.master.continents.ContainsKey(this.loc_continent_id) ) {
				area_id = GameModels.master.continents[this.loc_continent_id].GetAreaFromLoc(this.loc_x, this.loc_y);
			} else {
				Debug.LogWarning("don't have such continent.");
				area_id = -1;
			}

			return area_id;
		}
	}


	[System.Serializable]
	public class UserDecoration {
		public string id;
		public int    x;
		public int    y;
		public int    decoration_id;

		public UserDecoration(Hashtable data) {
			id   = JSonUtil.GetValue<string>(data, "id");
			x    = JSonUtil.GetIntValue(data, "x");
			y    = JSonUtil.GetIntValue(data, "y");
			decoration_id = JSonUtil.GetIntValue(data, "decoration_id");
		}

		public UserDecoration( string id, int x, int y, int decoID ) {
			this.id = id;
			this.x  = x;
			this.y  = y;
			this.decoration_id = decoID;
		}
	}

	/// <summary>
	/// Holds the list from the last successful CallInventory; null before that and after
	/// ClearAllCache.
	/// </summary>
	private List<Decoration> _cache_inventory_list;
	public DecorationModel() {}

	/// <summary>
	/// Builds the resource path from the type id; for example, decoration_id 12 gives
	/// "Map/Decos/Deco12".
	/// </summary>
	public static string GetPrefabPath ( Decoration deco ) { return "Map/Decos/Deco"+ deco.decoration_id; }
	public static string GetPrefabPath ( int deco_id ) { return "Map/Decos/Deco"+ deco_id; }


	/// <summary>
	/// 共通レスポンスを返すので使う側が成功かどうかを判定しましょう
	/// </summary>
	/// <param name="user_decoration_id">銅貨と引き換えた装飾品を指定</param>
	public virtual void CallDelete ( string user_decoration_id, Boo.Lang.ICallable callback ){
		// /decoration/delete
		CallApi("decoration/delete", new Hashtable {
			{"user_decoration",user_decoration_id}
		}, (Hashtable data) => {//common_response
			LoadingShield.Off();
			// The status check's result is ignored, so the callback gets the raw reply on success
			// and failure alike and must judge it itself; the captured callback is then dropped.
			CheckStatus(data);
			callback.Call(new object[]{ data });
			callback = null;
		});
	}
	
	
	/// <summary>
	/// シャベルと引き換えに取得した装飾品のリストを取得
	/// </summary>
	public virtual void CallGround(Boo.Lang.ICallable callback){
		// /decoration/ground
		CallApi( "decoration/ground", null, (Hashtable data) => {
			LoadingShield.Off();
			// On failure the callback still receives one argument, which is null, instead of a
			// list.
			if( CheckStatus(data) ) 
				callback.Call(new object[]{ convertUserDecoration(JSonUtil.GetValue<ArrayList>(data, "user_decorations")) });
			else 
				callback.Call(new object[1]);
			callback = null;
		});
	}
	
	
	/// <summary>
	/// 所持している装飾品のリストを取得
	/// </summary>
	public virtual void CallInventory(Boo.Lang.ICallable callback){
		// /decoration/inventory
		CallApi("decoration/inventory", null, (Hashtable data) => {
			LoadingShield.Off();
			if(CheckStatus(data)) {
				// The same list instance goes into the cache and to the callback, so later changes
				// through either are seen by both.
				_cache_inventory_list = convertUserDecoration(JSonUtil.GetValue<ArrayList>(data, "user_decorations"));
				callback.Call(new object[]{ _cache_inventory_list });
			} else 
				callback.Call(new object[1]);
			callback = null;
		});
	}

	public virtual List<Decoration> GetInventoryCache() {
		return _cache_inventory_list;
	}

	public virtual void CallList(Boo.Lang.ICallable callback){
		CallLocalOrApi("decoration/list", null, (Hashtable data) => {
			LoadingShield.Off();
			if( CheckStatus(data) ) {
				// The catalogue is split by type into two fresh dictionaries that replace the
				// master tables whole, so entries missing from this reply disappear.
				ArrayList arr = data["decorations"] as ArrayList;

				var  normal  = new Dictionary<int,Decoration>();
				var  special = new Dictionary<int,SpecialDecoration>();

				this.convertArrToMaster( arr, normal, special );
				GameModels.master.normal_decos  = normal;
				GameModels.master.special_decos = special;

				callback.Call(new object[]{ data });

			} else  
				callback.Call(new object[]{ data });

			callback = null;
		}, false);
	}

	private void convertArrToMaster(ArrayList arr, Dictionary<int,Decoration> normal, Dictionary<int,SpecialDecoration> special ) {
		for(int i = 0; i < arr.Count; i++ ) {
			Hashtable  hash = arr[i] as Hashtable;
			string type = hash["type"] as string;
			// The id must be read before MakeMaster runs, because MakeMaster blanks the hash's id;
			// a repeated id makes Dictionary.Add throw.
			int id  = JSonUtil.GetIntValue(hash, "id");

			if( type == "normal" )  normal.Add(id, Decoration.MakeMaster(hash));
			else 					special.Add(id, SpecialDecoration.MakeMaster(hash));
		}
	}

	private List<Decoration> convertUserDecoration(ArrayList arr) {
		List<Decoration>  decos = new List<Decoration>();
		for(int i = 0; i < arr.Count; i++ ) {
			Hashtable  hash = arr[i] as Hashtable;
			// Every entry goes through the base MakeUserDeco, so special entries come back as
			// plain Decoration objects with type SPECIAL and no location fields.
			decos.Add(Decoration.MakeUserDeco(hash));
		}
		return decos;
	}
	
	
	/// <summary>
	/// 装飾品を移動する
	/// </summary>
	/// <param name="user_decoration_id">0:装飾品のIDを指定 user_decorations/get操作で取得したIDとは異なるので注意してください</param>
	/// <param name="x">1:Ｘ座標</param>
	/// <param name="y">1:Ｙ座標</param>
	/// <param name="continent_id">1:移動する大陸IDを指定</param>
	public virtual void CallMove(string user_decoration_id, int x, int y, int continent_id, Boo.Lang.ICallable callback ){
		Hashtable parameters = new Hashtable {
			{"user_decoration",user_decoration_id},
			{"x",x},
			{"y",y},
			{"continent",continent_id}
		};
		CallApi("decoration/move", parameters, (Hashtable data) => {//common_response
			LoadingShield.Off();
			CheckStatus(data);
			callback.Call(new object[]{ data });
			callback = null;
		});
	}


	/// <summary>
	/// シャベルと引き換えに取得した装飾品を配置する
	/// </summary>
	/// <param name="decoration_id">配置する装飾品のID</param>
	public virtual void CallPut( string decoration_id, int x, int y, int continent_id, Boo.Lang.ICallable callback ){
		Hashtable parameters = new Hashtable {
			{"user_decoration",decoration_id},
			{"continent",continent_id},
			{"x",x},
			{"y",y}
		};
		CallApi( "decoration/put", parameters, (Hashtable data) => {
			LoadingShield.Off();
			CheckStatus(data);
			callback.Call(new object[]{ data });
			callback = null;
		});
	}
	
	
	
	
	/// <summary>
	/// 配置されている装飾品を撤去し消費行動の残りを返す
	/// </summary>
	/// <param name="decoration_id">撤去する装飾品のID</param>
	public virtual void CallStash( string decoration_id, Boo.Lang.ICallable callback){
		// /decoration/stash
		CallApi("decoration/stash", new Hashtable {
			{"user_decoration",decoration_id}
		}, (Hashtable data) => {
			LoadingShield.Off();
			// No status check runs here and the callback is not cleared, so the caller gets the
			// raw reply and must check it.
			callback.Call(new object[]{ data });
		});
	}

	
	public override void ClearAllCache() {
		base.ClearAllCache();
		if(_cache_inventory_list != null) {
			// Clearing before dropping the reference also empties any list already handed out by
			// CallInventory or GetInventoryCache.
			_cache_inventory_list.Clear();
			_cache_inventory_list = null;
		}
	}
	
	public virtual void Main(){}
}
