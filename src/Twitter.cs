using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Static facade over the Android activity's Twitter calls, the twin of Facebook; the native side
/// reports back through UnitySendMessage-style callbacks on the "Twitter" GameObject, so the
/// object name must match.
/// </summary>
public class Twitter : MonoBehaviour
{
	public static string SHARE_MESSAGE = "_placeholder_";		// used by sharePost()

	private static GameObject go;

	public static bool isLoggedIn = false;

	/// <summary>
	/// err is null on success, else the reason or the server's message.
	/// </summary>
	public delegate void LoginCallback(object err);

	/// <summary>
	/// err is null on success, else the server's message.
	/// </summary>
	public delegate void PostCallback(string err);

	private static LoginCallback loginCallback;

	static Twitter ()
	{
		go = new GameObject("Twitter");
		go.AddComponent("Twitter");
	}

	public static void logout()
	{
		isLoggedIn = false;

		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				playerActivity.Call("twitterLogout");
			}
		}
	}

	/// <summary>
	/// Native result is either empty when a token already exists, or "accessToken|accessTokenSecret"
	/// which is forwarded to the server.
	/// </summary>
	public void onLoginComplete(string result)
	{
		Debug.Log("onLoginComplete: " + result);

		isLoggedIn = true;

		if (result == string.Empty)
		{
			Debug.Log("Already has access token");
			if (loginCallback != null)
			{
				loginCallback(null);
				loginCallback = null;
			}
		}
		else
		{
			string[] values = result.Split("|".ToCharArray(), 2);

			Hashtable data = new Hashtable();
			data.Add("access_token", values[0]);
			data.Add("access_token_secret", values[1]);
			// The pending login callback fires once and is cleared, whether the server accepts the
			// token or not.
			GameServer.MyDelegateMethod callback = delegate(Hashtable webData) {
				if (loginCallback != null)
				{
					loginCallback(((string)webData["status"] != "ok") ? (string)webData["message"] : null);
					loginCallback = null;
				}
			};
			GameServer.CallApi("twitter/login", data, callback);
		}
	}

	public void onLoginCanceled(string empty)
	{
		Debug.Log("Twitter login canceled");
		if (loginCallback != null)
		{
			loginCallback("canceled");
			loginCallback = null;
		}
	}

	public void onLoginError(string reason)
	{
		Debug.Log("Twitter login error: " + reason);
		if (loginCallback != null)
		{
			loginCallback(reason);
			loginCallback = null;
		}
	}

	/// <summary>
	/// Already logged in means the callback runs at once, synchronously, with no error. Otherwise
	/// only one pending callback is kept until the native reply.
	/// </summary>
	public static void login(LoginCallback callback)
	{
		if (isLoggedIn == false)
		{
			Debug.Log("logging in");
			loginCallback = callback;

			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					playerActivity.Call("twitterLogin");
				}
			}
		}
		else
		{
			Debug.Log("already initialized");
			if (callback != null)
			{
				callback(null);
			}
		}
	}

	/// <summary>
	/// A rejected or missing token triggers logout, a fresh login and a repeat of the same post,
	/// as Facebook.postActivity does.
	/// </summary>
	public static void postActivity(string message, PostCallback callback)
	{
		Debug.Log("Twitter.postActivity() message=" + message);

		GameServer.MyDelegateMethod onShareReply = delegate(Hashtable data) {
			if ((string)data["status"] != "ok")
			{
				//failed
				string errStr = (string)data["error"];
				if (errStr == "AuthorizationError" || errStr == "AccessTokenNotFound")
				{
					Debug.Log("AuthorizationError detected");
					logout();

					login(delegate(object err) {
						postActivity(message, callback);
					});
				}
				else
				{
					if (callback != null)
					{
						callback((string)data["message"]);
					}
				}
			}
			else
			{
				//success
				if (callback != null)
				{
					callback(null);
				}
			}
		};

		Hashtable param = new Hashtable();
		param.Add("message", message);
		GameServer.CallApi("twitter/share", param, onShareReply);
	}

	/// <summary>
	/// Instance method so native code (the friends page) can invoke it by message; the argument is
	/// ignored and SHARE_MESSAGE is posted.
	/// </summary>
	public void sharePost(string empty)
	{
		Debug.Log("Twitter.sharePost()");

		postActivity(SHARE_MESSAGE, delegate(string err) {
			if (err != null)
			{
				Debug.LogError("sharePost error: " + err);
				WebView.shareFailed(err);
			}
			else
			{
				Debug.Log("sharePost success");
				WebView.shareComplete();
			}
		});
	}

	public static void showFriends(WebView.CallbackWithError callback)
	{
		WebView.openTwitterFriends(callback);
	}

	public static void getProfileImage(GameServer.MyDelegateMethod callback)
	{
		GameServer.CallApi("twitter/get_profile_image", null, callback);
	}
}
