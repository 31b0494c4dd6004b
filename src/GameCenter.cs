/*
 * Mirrors the Facebook wrapper for Game Center, using a hidden "GameCenter" GameObject whose
 * instance methods receive native results. login() parks one caller in loginCallback.
 * onLoginComplete sends the player id to GameServer's "gamecenter/login" and releases that caller.
 * Friend data works the same way: getFriends stores friendsCallback, and the receive handlers
 * invoke it once and clear it.
 */
using UnityEngine;
using System.Collections;

public class GameCenter : MonoBehaviour
{
	public delegate void Callback(string error, object data);

	private static GameObject go;
	private static Callback loginCallback;
	/// <summary>
	/// Single slot: a newer getFriends call replaces an older pending one.
	/// </summary>
	private static Callback friendsCallback;
	
	public static bool isInitialized = false;

	static GameCenter ()
	{
		go = new GameObject("GameCenter");
		go.AddComponent("GameCenter");
    }

	public static bool isAvailable()
	{
		return false;
	}



	public static void showAchievements()
	{
	}
	
	public static void showLeaderboard(string category)
	{
	}



	public void onLoginComplete(string playerId)
	{
		Debug.Log("Game Center login completed: playerId=" + playerId);
		isInitialized = true;

		Hashtable data = new Hashtable();
		data.Add("player_id", playerId);
		// The caller is told of success whatever the server replies, since webData is not
		// inspected.
		GameServer.MyDelegateMethod callback = delegate(Hashtable webData) {
			if (loginCallback != null)
			{
				loginCallback(null, null);
				loginCallback = null;
			}
		};
		GameServer.CallApi("gamecenter/login", data, callback);
	}
	
	public void onLoginFailed()
	{
		// Neither invokes nor clears loginCallback, so a pending caller stays waiting.
		Debug.Log("Game Center login failed");
	}
	
	public static void login()
	{
		login(null);
	}
	
	public static void login(Callback callback)
	{
		if (isInitialized == false)
		{
			Debug.Log("initializing");
			// Stores the callback without calling it; it runs when onLoginComplete's server
			// request returns.
			loginCallback = callback;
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



	///////////////////////////////////////////////////////////////////////
	public void onReportScoreFailed(string reason)
	{
		Debug.LogError("report score error: " + reason);
	}
	
	public void onReportScoreComplete(string empty)
	{
		Debug.Log("report score success");
	}

	public void onReportAchievementFailed(string reason)
	{
		Debug.LogError("report achievement error: " + reason);
	}
	
	public void onReportAchievementComplete(string empty)
	{
		Debug.Log("report achievement success");
	}
	
	public static void reportAchievement(string id, float percentComplete)
	{
	}
	
	public static void reportScore(string category, long score)
	{
	}
	
	
	///////////////////////////////////////////////////////////////////////
	public void onReceiveFriendsFailed(string reason)
	{
		if (friendsCallback != null)
		{
			friendsCallback(reason, null);
			friendsCallback = null;
		}
	}
	
	public void onReceiveFriends(string json)
	{
		if (friendsCallback != null)
		{
			friendsCallback(null, json);
			friendsCallback = null;
		}
	}
	
	
	public static void showFriends(WebView.CallbackWithError callback)
	{
		// The error argument is ignored; on failure data is null, so openGameCenterFriends
		// receives null.
		Callback openFriends = delegate(string error, object data) {
			Debug.Log("got friends data: " + data);
			WebView.openGameCenterFriends((string)data, callback);
		};
		
		getFriends(openFriends);
	}
	
	public static void getFriends(Callback callback)
	{
		friendsCallback = callback;
	}
}
