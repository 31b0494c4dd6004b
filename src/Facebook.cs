/*
 * Wraps Facebook login, sharing, invites and friend lists for the game behind static methods. The
 * static constructor creates a hidden "Facebook" GameObject carrying this component, whose
 * instance methods receive native results. Login is sent to the Android activity, and its result
 * is forwarded to GameServer's "facebook/login". A single static loginCallback waits for whichever
 * handler reports first. Share, invite and friend requests go through GameServer; on an
 * authorization error they log in again and then repeat the same request.
 */
using System;
using System.Collections;
using UnityEngine;

public class Facebook : MonoBehaviour
{
	public static readonly string APP_ID = "YOUR_FACEBOOK_APP_ID";

	/// <summary>
	/// Read when sharePost builds its request, so it must be set before a share is triggered.
	/// </summary>
	public static string SHARE_MESSAGE = "_placeholder_";		// used by sharePost()
	
	private static GameObject go;
	
	/// <summary>
	/// While true, login() answers its caller at once and skips the native login; logout and
	/// removeLocalData set it back to false.
	/// </summary>
	public static bool isLoggedIn = false;


    public delegate void Callback(string error, object data);
	/// <summary>
	/// Holds one pending caller only: a second login() before completion overwrites the first, and
	/// every handler nulls it after one call so it fires at most once.
	/// </summary>
	private static Callback loginCallback;

	static Facebook ()
	{
		// Creating the object here means the instance handlers exist as soon as any static member
		// is first used.
		go = new GameObject("Facebook");
		go.AddComponent("Facebook");
    }

	public static void logout()
	{
		// Cleared before the native call, so a later login() goes to the native side again.
		isLoggedIn = false;

		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				playerActivity.Call("facebookLogout");
			}
		}
	}

	/// <summary>
	/// Same reset as logout but invokes a different native method; only getFriends uses it, on an
	/// OAuthException.
	/// </summary>
	private static void removeLocalData()
	{
		isLoggedIn = false;

		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				playerActivity.Call("facebookRemoveData");
			}
		}
	}

	public void onLoginComplete(string result)
	{
		Debug.Log("onLoginComplete: " + result);

		// Set as soon as the native side reports success, before the server replies, and stays
		// true even if the server rejects the token.
		isLoggedIn = true;

		// An empty result means a token already exists, so the caller is told of success without
		// contacting the server.
		if (result == string.Empty)
		{
			Debug.Log("Already has access token");
			if (loginCallback != null)
			{
				loginCallback(null, null);
				loginCallback = null;
			}
		}
		else
		{
			// The result must contain a '|' or values[1] throws. Example: "3600|abc" gives expires
			// "3600" and access_token "abc"; further '|' characters stay in the token because the
			// split is limited to two parts.
			string[] values = result.Split("|".ToCharArray(), 2);
			string expires = values[0];
			string accessToken = values[1];

			Hashtable data = new Hashtable();
			data.Add("expires", expires);
			data.Add("access_token", accessToken);
			GameServer.MyDelegateMethod callback = delegate(Hashtable webData) {
				// The server's status decides the outcome: anything other than "ok" passes the
				// server's "message" to the caller as the error.
				if ((string)webData["status"] != "ok")
				{
					//failed
					if (loginCallback != null)
					{
						loginCallback((string)webData["message"], null);
						loginCallback = null;
					}
				}
				else
				{
					//success
					if (loginCallback != null)
					{
						loginCallback(null, null);
						loginCallback = null;
					}
				}
			};
			GameServer.CallApi("facebook/login", data, callback);
		}
    }
	
	public void onLoginCanceled(string empty)
	{
		Debug.Log("Facebook login canceled");
		if (loginCallback != null)
		{
			// Cancellation reaches the caller as the error string "canceled".
			loginCallback("canceled", null);
			loginCallback = null;
		}
	}

	public void onLoginError(string reason)
	{
		Debug.Log("Facebook login error: " + reason);
		if (loginCallback != null)
		{
			loginCallback(reason, null);
			loginCallback = null;
		}
	}

	public static void login()
	{
		login(null);
	}

	public static void getProfileImage(GameServer.MyDelegateMethod callback)
	{
		GameServer.CallApi("facebook/get_profile_image", null, callback);
	}

	/// <summary>
	/// The callback receives (error, data); data is always null here, and a null error means
	/// success.
	/// </summary>
	public static void login(Callback callback)
    {
		if (isLoggedIn == false)
		{
			Debug.Log("logging in");
			loginCallback = callback;

			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					playerActivity.Call("facebookLogin", APP_ID);
				}
			}
		}
		else
		{
			Debug.Log("already initialized");
			if (callback != null)
			{
				callback(null, null);
			}
		}
    }
	
	
	public static void postActivity(string message, WebView.CallbackWithError callback)
	{
		Debug.Log("Facebook.postActivity() message=" + message);

		// The closure captures message and callback, so a retry resends the same text to the same
		// caller.
		GameServer.MyDelegateMethod shareCallback = delegate(Hashtable data) {
			if ((string)data["status"] != "ok")
			{
				//failed
				string errStr = (string)data["error"];
				// Only these two error codes trigger logout, fresh login, and a repeat; the retry
				// delegate ignores login's error argument.
				if (errStr == "AuthorizationError" || errStr == "AccessTokenNotFound")
				{
					Debug.Log("AuthorizationError detected");
					logout();

					Callback retryCallback = delegate(string err, object dat) {
						postActivity(message, callback);
					};
					login(retryCallback);
				}
				else
				{
					if (callback != null)
					{
						// The error is classified by "error", but the caller receives the text
						// under "message".
						callback((string)data["message"], null);
					}
				}
			}
			else
			{
				//success
				if (callback != null)
				{
					callback(null, null);
				}
			}
		};

		{
			Hashtable data = new Hashtable();
			data.Add("message", message);
			GameServer.CallApi("facebook/share", data, shareCallback);
		}
	}
	
	/// <summary>
	/// The argument is ignored; the posted text comes from SHARE_MESSAGE and the outcome goes to
	/// WebView rather than to a callback.
	/// </summary>
	public void sharePost(string empty)
	{
		Debug.Log("Facebook.sharePost()");

		GameServer.MyDelegateMethod callback = delegate(Hashtable data) {
			if ((string)data["status"] != "ok")
			{
				//failed
				string errStr = (string)data["error"];
				if (errStr == "AuthorizationError" || errStr == "AccessTokenNotFound")
				{
					Debug.Log("AuthorizationError detected");
					logout();

					Callback retryCallback = delegate(string err, object dat) {
						sharePost(string.Empty);
					};
					login(retryCallback);
				}
				else
				{
					Debug.LogError("sharePost error: " + (string)data["message"]);
					WebView.shareFailed((string)data["message"]);
				}
			}
			else
			{
				//success
				Debug.Log("sharePost success");
				WebView.shareComplete();
			}
		};

		{
			Hashtable data = new Hashtable();
			data.Add("message", SHARE_MESSAGE);
			GameServer.CallApi("facebook/share", data, callback);
		}
	}

	public void inviteFriend(string userId)
	{
		Debug.Log("Facebook.inviteFriend: " + userId);
		
		// Same retry scheme as postActivity, with userId captured so the invite is re-sent to the
		// same user.
		GameServer.MyDelegateMethod callback = delegate(Hashtable data) {
			if ((string)data["status"] != "ok")
			{
				//failed
				string errStr = (string)data["error"];
				if (errStr == "AuthorizationError" || errStr == "AccessTokenNotFound")
				{
					Debug.Log("AuthorizationError detected");
					logout();

					Callback retryCallback = delegate(string err, object dat) {
						inviteFriend(userId);
					};
					login(retryCallback);
				}
				else
				{
					Debug.LogError("inviteFriend error: " + (string)data["message"]);
					WebView.inviteFailed((string)data["message"]);
				}
			}
			else
			{
				//success
				Debug.Log("inviteFriend success");
				WebView.inviteComplete(userId);
			}
		};

		{
			Hashtable data = new Hashtable();
			data.Add("id", userId);
			GameServer.CallApi("facebook/invite", data, callback);
		}
	}
	
	public static void showFriends(WebView.CallbackWithError callback)
	{
		WebView.openFacebookFriends(callback);
	}
	
	/// <summary>
	/// With a null callback the request is still sent but its result is dropped; success delivers
	/// data["friends"] as an ArrayList.
	/// </summary>
	public static void getFriends(Callback callback)
	{
		GameServer.MyDelegateMethod getFriendCallback = delegate(Hashtable data) {
			if (callback != null)
			{
				if ((string)data["status"] != "ok")
				{
					// Failure is classified by the nested response.error.type rather than the
					// top-level error field used elsewhere; a plain error is passed on with its message.
					Hashtable response = (Hashtable)data["response"];
					Hashtable errorData = response == null ? null : (Hashtable)response["error"];
					if (errorData != null && (string)errorData["type"] == "OAuthException")
					{
						Debug.Log("OAuthException detected");
						// Clears local state through removeLocalData rather than logout before
						// logging in again.
						removeLocalData();
						// This local shadows the static field of the same name; login() stores it
						// there as the pending caller.
						Callback loginCallback = delegate(string err, object dat) {
							getFriends(callback);
						};
						login(loginCallback);
					}
					else
					{
						callback((string)data["message"], null);
					}
				}
				else
				{
					callback(null, (ArrayList)data["friends"]);
				}
			}
		};
		GameServer.CallApi("facebook/friends", null, getFriendCallback);
	}
}
