/*
 * Bridges the game to Android-side social features (leaderboards, achievements, scores, dashboard,
 * friends) by calling named methods on the current Unity player activity through AndroidJavaClass
 * and AndroidJavaObject. Every static entry point runs lazyInit first, so the activity's
 * openFeintInit call comes before any other bridge call. Replies arrive as calls to the instance
 * methods of the one component this class attaches to a GameObject named OpenFeint. The friends
 * request pairs getFriends with onReceiveFriends or onReceiveFriendsFailed through the shared
 * friendsCallback slot. Login completion records playerId and forwards it to the game server.
 */
using UnityEngine;
using System.Collections;

public class OpenFeint : MonoBehaviour
{
	public delegate void Callback(string error, object data);
	
	
	public static string playerId = "";
	
	private static GameObject go = null;
	
	private static readonly string APP_ID = "YOUR_APP_ID";
	private static readonly string PRODUCT_KEY = "YOUR_PRODUCT_KEY";
	private static readonly string PRODUCT_SECRET = "YOUR_PRODUCT_SECRET";
	private static readonly string DISPLAY_NAME = "GO GO CARGO";
	
	
	/// <summary>
	/// Runs once, before the class is first used, and creates the scene object carrying the
	/// component whose instance methods receive the replies below.
	/// </summary>
	static OpenFeint()
	{
		if (go != null) return;
		go = new GameObject("OpenFeint");
		go.AddComponent("OpenFeint");
	}
	
	public static void init()
	{
		
	}
	
	private static bool doneLazyInit = false;
	/// <summary>
	/// The flag is set before the Java call, so if openFeintInit throws, later calls will not try
	/// it again. Arguments go in the order display name, product key, secret, app id.
	/// </summary>
	private static void lazyInit()
	{
		if (doneLazyInit) return;
		doneLazyInit = true;
		
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				string[] args = new string[] {OpenFeint.DISPLAY_NAME, OpenFeint.PRODUCT_KEY, OpenFeint.PRODUCT_SECRET, OpenFeint.APP_ID};
				activity.Call("openFeintInit", args);
			}
		}
	}
	
	
	/// <summary>
	/// Holds a single pending friends request. A second getFriends before a reply replaces the
	/// first callback, which is then never invoked.
	/// </summary>
	private static Callback friendsCallback;
	public static void showFriends(string invitationId, WebView.CallbackWithError callback)
	{
		lazyInit();
		
		// Runs with whatever reply arrives: data is cast to string and passed on together with the
		// caller's callback and invitationId.
		Callback actualCallback = delegate(string error, object data) {
			string friendsJson = (string)data;
			WebView.openOpenFeintFriends(friendsJson, callback, invitationId);
		};
		
		getFriends(actualCallback);
	}
	
	public static void showLeaderboard(string id)
	{
		lazyInit();
		
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				string[] args = new string[] {id};
				activity.Call("openFeintShowLeaderboard", args);
			}
		}
	}
	
	public static void showAchievements()
	{
		lazyInit();
		
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				activity.Call("openFeintShowAchievements");
    		}
		}
	}
	
	
	public void onReportScoreFailed(string empty)
	{
		Debug.LogError("report score error");
	}
	
	public void onReportScoreComplete(string empty)
	{
		Debug.Log("report score success");
	}
	
	public void onReportAchievementFailed(string empty)
	{
		Debug.LogError("report achievement error");
	}
	
	public void onReportAchievementComplete(string empty)
	{
		Debug.Log("report achievement success");
	}
	
	
	public static void reportAchievement(string id, float percentComplete)
	{
		lazyInit();
		
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				object[] args = new object[] {id, percentComplete};
				activity.Call("openFeintReportAchievement", args);
    		}
		}
	}
	
	public static void reportScore(string id, long score)
	{
		lazyInit();
		
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				object[] args = new object[] {id, score};
				activity.Call("openFeintReportScore", args);
    		}
		}
	}
	
	public static bool isInviteScreenSupported()
	{
		return false;
	}
	
	public static void showInviteScreen(string id)
	{
		lazyInit();
	}
	
	public static void showInvitePage()
	{
		lazyInit();
	}
	
	public static void showDashboard()
	{
		lazyInit();
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				activity.Call("openFeintShowDashboard");
    		}
		}
	}
	
	
	/// <summary>
	/// Stores the reported id in the static playerId and posts it to openfeint/login. The server
	/// response is ignored.
	/// </summary>
	public void onLoginComplete(string playerId)
	{
		var data = new Hashtable();
		data.Add("player_id", playerId);
		OpenFeint.playerId = playerId;
		var callback = new GameServer.MyDelegateMethod(delegate(Hashtable response) {
			
		});
		GameServer.CallApi("openfeint/login", data, callback);
	}
	
	public void onReceiveFriendsFailed(string reason)
	{
		Debug.Log("onReceiveFriendsFailed: " + reason);
		
		// Clearing the slot after the call means only the first reply for a request reaches the
		// callback.
		if (friendsCallback != null) {
			friendsCallback(reason, null);
			friendsCallback = null;
		}
	}
	
	public void onReceiveFriends(string json)
	{
		if (friendsCallback != null) {
			friendsCallback(null, json);
			friendsCallback = null;
		}
	}
	
	public static void getFriends(Callback callback)
	{
		lazyInit();
		friendsCallback = callback;
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				activity.Call("openFeintGetFriends");
    		}
		}
	}
}
