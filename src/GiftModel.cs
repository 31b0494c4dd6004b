/*
 * Wraps the server's gift endpoints: each Call method posts one request through CallApi and, in
 * the reply handler, switches off LoadingShield and passes the result to the Boo callback.
 * CallAccept and CallOpen also push returned resource counts into GameModels.user when the status
 * check passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GiftModel : ServerModel {

	public GiftModel() {}
	
	/// <summary>
	/// 機能	宅配中の物を受取ります
	/// </summary>
	public virtual void CallAccept(string offer, 
		Boo.Lang.ICallable callback) {
		//gift/accept
		this.CallApi("gift/accept", new Hashtable { {"offer", offer} }, 
			(Hashtable data) => {
				LoadingShield.Off();
				if(CheckStatus(data)){
					// A missing value defaults to -1, and only counts above zero are applied, so a
					// reply with gas 0 leaves the user's gas as it was; CallOpen, by contrast,
					// applies a cash of 0.
					int gas 	 = JSonUtil.GetIntValue(data, "gas", -1);
					int heptTicket 	= JSonUtil.GetIntValue(data, "help_tickets", -1);
					if(gas > 0)			  GameModels.user.Gas( gas );
					if(heptTicket > 0)	  GameModels.user.HelpTickets( heptTicket );
				}
				callback.Call(new object[]{ data });
			}
		);
	}
	
	/// <summary>
	/// 宅配中の物のリストを取得する
	/// </summary>
	public virtual void CallInbox(Boo.Lang.ICallable callback) {
		//gift/inbox
		this.CallApi("gift/inbox", null, 
			(Hashtable data) => {
				LoadingShield.Off();
				// On failure the callback is called with no arguments at all, unlike the other
				// methods, which pass the reply.
				if(CheckStatus(data)){
					// Offers are keyed by their string id with the raw hash as value; a repeated
					// id makes Dictionary.Add throw.
					ArrayList arr    = data["offers"] as ArrayList;
					var offers = new Dictionary<string,Hashtable>();
					for(int i = 0; i < arr.Count; i++) {
						Hashtable hash = arr[i] as Hashtable;
						offers.Add(JSonUtil.GetValue<string>(hash, "id"), hash);
					}
					callback.Call(new object[]{ offers });
				} else 
					callback.Call(new object[0]);
			}
		);
	}
	
	/// <summary>
	/// ギフト一覧
	/// </summary>
	public virtual void CallList(Boo.Lang.ICallable callback) {
		//gift/list
		this.CallApi("gift/list", null, 
			(Hashtable data) => {//common_response
				LoadingShield.Off();
				if(CheckStatus(data))
					callback.Call(new object[]{ data });
				else 
					callback.Call(new object[]{ data });
			}
		);
	}
	
	/// <summary>
	/// ギフトボックスを開封する(肥料や種、装飾品等が貰えます)
	/// </summary>
	public virtual void CallOpen(int gift_id, 
		Boo.Lang.ICallable callback) {
		//gift/open
		CallApi("gift/open", new Hashtable { {"gift", gift_id} }, 
			(Hashtable data) => {
				LoadingShield.Off();
				if(CheckStatus(data)){
					// Cash is applied when it is 0 or more, so only a missing value (defaulted to
					// -1) skips the update.
					int cash = JSonUtil.GetIntValue(data, "cash", -1);
					if(cash >= 0) GameModels.user.Cash( cash );
					callback.Call(new object[]{ data });
				} else 
					callback.Call(new object[]{ data });
			}
		);
	}
	
	
	/// <summary>
	/// 機能	宅配中の物を追い出します
	/// </summary>
	public virtual void CallReject(string user_gift_id, 
		Boo.Lang.ICallable callback) {
		//gift/reject
		CallApi("gift/reject", new Hashtable { {"user_gift", user_gift_id} }, 
			(Hashtable data) => {
				LoadingShield.Off();
				// The check's result is ignored; the callback gets the reply either way.
				CheckStatus(data);
				callback.Call(new object[]{ data });
			}
		);
	}
	
	/// <summary>
	/// ギフトを送る
	/// </summary>
	public virtual void CallSend(int gift_id, string user_id, 
		Boo.Lang.ICallable callback ){
		//gift/send
		CallApi("gift/send", new Hashtable { {"gift", gift_id}, {"partner", user_id} }, 
			(Hashtable data) => {
				LoadingShield.Off();
				CheckStatus(data);
				callback.Call(new object[]{ data });
			}
		);
	}
	
	public virtual void Main(){}
}
