using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Static facade over the game server's Twitter link, the twin of Facebook. On Android the
/// Twitter account is linked on the server side (TwitterModel's "twitter/connect"), so there is
/// no native receiver object; the friends page opens in the web view.
/// </summary>
public static class Twitter
{
	public static string SHARE_MESSAGE = "_placeholder_";

	public static bool isLoggedIn = false;

	/// <summary>
	/// err is null on success, else the server's message.
	/// </summary>
	public delegate void LoginCallback(object err);

	/// <summary>
	/// err is null on success, else the server's message.
	/// </summary>
	public delegate void PostCallback(string err);

	private static TwitterModel model = new TwitterModel();

	/// <summary>
	/// Already logged in means the callback runs at once, synchronously, with no error. Otherwise
	/// the server connects the account and the callback gets null or the reply's message.
	/// </summary>
	public static void login(LoginCallback callback)
	{
		if (isLoggedIn)
		{
			Debug.Log("Twitter: already logged in");
			if (callback != null)
			{
				callback(null);
			}
			return;
		}

		Debug.Log("Twitter: logging in");
		model.CallConnect(new HashtableCallable(delegate(Hashtable data) {
			if (data != null && object.Equals(data["status"], "ok"))
			{
				isLoggedIn = true;
				if (callback != null)
				{
					callback(null);
				}
			}
			else
			{
				if (callback != null)
				{
					callback(errorMessage(data));
				}
			}
		}));
	}

	/// <summary>
	/// Forgets the link here and asks the server to drop it; the reply is only logged.
	/// </summary>
	public static void logout()
	{
		isLoggedIn = false;
		model.CallDisconnect(new HashtableCallable(delegate(Hashtable data) {
			Debug.Log("Twitter: logged out");
		}));
	}

	/// <summary>
	/// Posts through the server. A rejected or missing token logs out, logs in again and repeats
	/// the post once.
	/// </summary>
	public static void postActivity(string message, PostCallback callback)
	{
		postActivity(message, callback, true);
	}

	private static void postActivity(string message, PostCallback callback, bool retry)
	{
		Debug.Log("Twitter.postActivity() message=" + message);

		GameServer.MyDelegateMethod callback1 = delegate(Hashtable data) {
			if (!object.Equals(data["status"], "ok"))
			{
				//failed
				string errStr = data["error"] as string;
				if (retry && (errStr == "AuthorizationError" || errStr == "AccessTokenNotFound"))
				{
					Debug.Log("AuthorizationError detected");
					isLoggedIn = false;
					login(delegate(object err) {
						if (err != null)
						{
							if (callback != null)
							{
								callback(err.ToString());
							}
						}
						else
						{
							postActivity(message, callback, false);
						}
					});
				}
				else
				{
					if (callback != null)
					{
						callback(errorMessage(data));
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
		GameServer.CallApi("twitter/share", param, callback1);
	}

	public static void showFriends(WebView.CallbackWithError callback)
	{
		WebView.openTwitterFriends(callback);
	}

	public static void getProfileImage(GameServer.MyDelegateMethod callback)
	{
		GameServer.CallApi("twitter/get_profile_image", null, callback);
	}

	/// <summary>
	/// The reply's message, or a fixed text when there is none, so a failure is never reported as
	/// null (success).
	/// </summary>
	private static string errorMessage(Hashtable data)
	{
		string message = (data != null) ? data["message"] as string : null;
		return (message != null) ? message : "error";
	}
}
