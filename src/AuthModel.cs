/*
 * Wraps the auth endpoints for login, register and verify, and keeps the last successful login
 * name, password and user id in PlayerPrefs. IsLogin, GetLogin and GetPassword read those stored
 * values back, and Logout removes two of them. Login state therefore survives restarts until
 * Logout runs.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class AuthModel : ServerModel
{
	
	public AuthModel()
	{
	}
	
	public static string KEY_LOGIN = "login";
	public static string KEY_PASSWORD = "password";
	public static string KEY_USER_ID = "user_id";
	
	//////////////// login /////////////////////////////
	public virtual void OnLogin(Hashtable data)
	{
		GameModels.user.UserId(data[KEY_USER_ID] as string);
	}
	
	public virtual void CallLogin(string user_name, string password, Boo.Lang.ICallable callback)
	{
		// A missing key reads back as an empty string, so a first login with nothing stored also
		// logs this warning.
		if (GetLogin() != user_name)
			Debug.LogWarning("news data might are other user's one.");
		
		CallApi("auth/login", new Hashtable{{"login", user_name}, {"password", password}}, delegate(Hashtable data){
			LoadingShield.Off();
			
			// Only a passing status stores the credentials and updates the user model; either way
			// the callback receives the raw reply.
			if( ServerModel.CheckStatus(data) )
			{
				PushNotification.onLoginSuccess();

				PlayerPrefs.SetString(KEY_LOGIN, user_name);
				PlayerPrefs.SetString(KEY_PASSWORD, password);
				PlayerPrefs.SetString(KEY_USER_ID, data[KEY_USER_ID] as string);
				GameModels.user.UserId(data[KEY_USER_ID] as string);
				GameModels.user.Name(user_name);
				callback.Call(new object[]{data} );
			}
			else
			{
				callback.Call(new object[]{data} );
			}
		});
	}
	
	// login済みかを判断。「!」を付けるとlogout判定になる
	public static bool IsLogin()
	{
		// Any stored non-empty login name counts as logged in.
		var login = PlayerPrefs.GetString(KEY_LOGIN, string.Empty);
		return login != string.Empty;
	}
	
	public static string GetLogin()
	{
		return PlayerPrefs.GetString(KEY_LOGIN);
	}
	
	public static string GetPassword()
	{
		return PlayerPrefs.GetString(KEY_PASSWORD);
	}
	
	
	public virtual void Logout()
	{
		// The stored user id is left in place; removing the login alone is enough for IsLogin to
		// return false.
		PlayerPrefs.DeleteKey(KEY_LOGIN);
		PlayerPrefs.DeleteKey(KEY_PASSWORD);
	}
			
	//////////////// signup /////////////////////////////
	public virtual void CallRegister(string username, string password, Boo.Lang.ICallable callback)
	{
		CallApi("auth/register", new Hashtable{{"username", username}, {"password", password}}, delegate(Hashtable data){
			
			var isSuccess = ServerModel.CheckStatus(data);
			
			callback.Call(new object[]{data} );
		});
	}

	//////////////// login verify /////////////////////////////
	public virtual void CallVerify(Boo.Lang.ICallable callback)
	{
		CallApi("auth/verify", null, delegate(Hashtable data){
			
			if( ServerModel.CheckStatus(data) )
			{
			}
			
			callback.Call(new object[]{data});
		});
	}	
	
	public virtual void Main(){}
}
