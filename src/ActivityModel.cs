/*
 * Posts a message to the server's activity/create endpoint, tagged as either facebook or twitter.
 * Both calls turn the loading shield off when the reply arrives and hand the raw reply to the
 * caller's callback, whether or not the status check passed.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class ActivityModel : ServerModel
{
	public ActivityModel()
	{
	}
	
	public virtual void CallFacebookCreate(string message, Boo.Lang.ICallable callback)
	{
		CallApi("activity/create", new Hashtable{{"platform", "facebook"}, {"message", message}}, delegate(Hashtable data){
			LoadingShield.Off();
			
			var isSuccess = ServerModel.CheckStatus(data);
			
			callback.Call(new object[]{data} );
		});
	}
	
	
	public virtual void CallTwitterCreate(string message, Boo.Lang.ICallable callback)
	{
		CallApi("activity/create", new Hashtable{{"platform", "twitter"}, {"message", message}}, delegate(Hashtable data){
			LoadingShield.Off();
			
			var isSuccess = ServerModel.CheckStatus(data);
			
			callback.Call(new object[]{data} );
		});
	}	


	public virtual void Main(){}
}
