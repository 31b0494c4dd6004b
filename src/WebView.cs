/*
 * Bridges the game to a web view hosted by the Android activity by calling Java methods on
 * UnityPlayer.currentActivity by name. Friend-list pages first get a token through fetchToken,
 * which caches the first token the server returns, then post it to a URL built from
 * Config.webUrlPrefix. The latest open, get or post call stores its callback in the shared
 * messageCallback, and onMessage forwards incoming messages to it until a "close" message clears
 * it. Partner requests go to the server first, and their outcome is pushed back to the activity.
 */
using UnityEngine;
using System.Collections;

public class WebView : MonoBehaviour {
	/// <summary>
	/// Shared shape for token and page callbacks: error is non-null on failure, otherwise message
	/// carries the token or page message.
	/// </summary>
	public delegate void CallbackWithError(string error, string message);
	/// <summary>
	/// Holds one callback at a time; each open, get or post call replaces it, so an earlier caller
	/// stops receiving messages.
	/// </summary>
	private static CallbackWithError messageCallback = null;

	public delegate void Callback(string message);
	
	private static GameObject go;
	/// <summary>
	/// Set after the first successful token response and reused afterwards; failures leave it null
	/// so the next call retries.
	/// </summary>
	private static string statelessToken = null;
	/// <summary>
	/// Built once at type initialization, so a prefix changed later is not picked up.
	/// </summary>
	private readonly static string TWITTER_FRIENDS_URL = Config.webUrlPrefix + "/twitter/friends";
	private readonly static string FACEBOOK_FRIENDS_URL = Config.webUrlPrefix + "/facebook/friends";
	private readonly static string OPENFEINT_FRIENDS_URL = Config.webUrlPrefix + "/openfeint/friends";

	/// <summary>
	/// Runs on first use of any static member, after the URL fields are initialized, creating a
	/// GameObject named WebView that carries an instance of this component.
	/// </summary>
	static WebView() {
		go = new GameObject("WebView");
		go.AddComponent<WebView>();
	}

	/// <summary>
	/// Any status other than ok counts as failure and sends the server's message to the activity;
	/// success reports the same userId back.
	/// </summary>
	public void sendPartnerRequest(string userId) {
		Debug.Log ("Partner.sendPartnerRequest() user=" + userId);
		GameServer.MyDelegateMethod callback = delegate(Hashtable data) {
			if ((string) data["status"] != "ok") {
				Debug.LogError ("sendRequest error: " + (string) data["message"]);
				sendingPartnerRequestFailed((string) data["message"]);
			} else {
				Debug.Log("sendRequest success");
				sendingPartnerRequestComplete(userId);
			}
		};
		Hashtable param = new Hashtable();
		param.Add("user", userId);
		GameServer.CallApi ("partner/offer", param, callback);
	}

	public static void sendingPartnerRequestFailed(string message) {
		// The Android notifiers share this pattern: fetch the current activity and call the named
		// Java method, with using blocks disposing the JNI references after the call.
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments = { message };
				activity.Call ("webViewSendingPartnerRequestFailed", arguments);
			}
		}
	}

	public static void sendingPartnerRequestComplete(string userId) {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments = { userId };
				activity.Call ("webViewSendingPartnerRequestComplete", arguments);
			}
		}
	}

	public static void shareComplete() {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				activity.Call ("webViewShareComplete");
			}
		}
	}

	public static void shareFailed(string message) {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments = { message };
				activity.Call ("webViewShareFailed", arguments);
			}
		}
	}

	public static void inviteComplete(string userId) {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments = { userId };
				activity.Call ("webViewInviteComplete", arguments);
			}
		}
	}
	
	public static void inviteFailed(string message) {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments = { message };
				activity.Call ("webViewInviteFailed", arguments);
			}
		}
	}

	public static void hideProgressDialog() {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				activity.Call ("hideProgressDialog");
			}
		}
	}
	
	/// <summary>
	/// The close check runs after forwarding, so the callback still receives close before it is
	/// cleared; later messages are dropped until a new call stores a callback.
	/// </summary>
	public void onMessage(string message) {
		if (messageCallback != null) {
			messageCallback (null, message);
		}
		if (message == "close") {
			messageCallback = null;
		}
	}

	/// <summary>
	/// Answers with (null, token) or (message, null). A cached token is handed over synchronously
	/// without a server call; calls made before the first reply each send their own request.
	/// </summary>
	public static void fetchToken(CallbackWithError callback) {
		if (statelessToken != null) {
			if (callback != null) callback (null, statelessToken);
			callback = null;
		}
		else {
			// Clearing the captured callback after use means a repeated invocation of this handler
			// cannot notify the caller twice.
			GameServer.MyDelegateMethod method = delegate (Hashtable data) {
				if ((string) data["status"] != "ok") {
					if (callback != null) callback ((string) data["message"], null);
					callback = null;
				} else {
					statelessToken = (string) data["token"];
					if (callback != null) callback (null, statelessToken);
					callback = null;
				}
			};
			GameServer.CallApi ("auth/generate_token", null, method);
		}
	}

	/// <summary>
	/// A token error is only logged: the caller's callback is not told, yet it stays stored in
	/// messageCallback. openFacebookFriends follows the same flow.
	/// </summary>
	public static void openTwitterFriends(CallbackWithError callback) {
		messageCallback = callback;
		CallbackWithError openTwitterFriendsCallback = delegate(string error, string token) {
			if (error != null) {
				Debug.LogError ("error: " + error);
			} else {
				// Escaping keeps characters like & from splitting the form body, e.g. token a&b is
				// sent as token=a%26b.
				string postData = "token=" + WWW.EscapeURL(token);
				Debug.Log ("postData: " + postData);
				using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
						object[] arguments = { TWITTER_FRIENDS_URL, postData };
						activity.Call ("webViewOpenTwitterFriends", arguments);
					}
				}
			}
		};
		fetchToken (openTwitterFriendsCallback);
	}

	public static void openFacebookFriends(CallbackWithError callback) {
		messageCallback = callback;
		CallbackWithError openFacebookFriendsCallback = delegate(string error, string token) {
			if (error != null) {
				Debug.LogError ("error: " + error);
			} else {
				string postData = "token=" + WWW.EscapeURL(token);
				using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
						object[] arguments = { FACEBOOK_FRIENDS_URL, postData };
						activity.Call ("webViewOpenFacebookFriends", arguments);
					}
				}
			}
		};
		fetchToken (openFacebookFriendsCallback);
	}

	public static void openOpenFeintFriends(string friends, CallbackWithError callback) {
		openOpenFeintFriends (friends, callback, null);
	}

	public static void openOpenFeintFriends(string friends, CallbackWithError callback, string invitationId) {
		messageCallback = callback;
		CallbackWithError openOpenFeintFriendsCallback = delegate(string error, string token) {
			if (error != null) {
				Debug.LogError ("error: " + error);
			} else {
				string postData = "token=" + WWW.EscapeURL (token) + "&friends=" + WWW.EscapeURL (friends);
				// The body becomes hide_invite=1&token=...&friends=..., with friends escaped like
				// the token so the whole list travels as one field.
				postData = "hide_invite=1&" + postData;
				using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
						object[] arguments = { OPENFEINT_FRIENDS_URL, postData };
						activity.Call ("webViewOpenOpenFeintFriends", arguments);
					}
				}
			}
		};
		fetchToken (openOpenFeintFriendsCallback);
	}

	/// <summary>
	/// Only logs an error; nothing is opened, and neither callback nor messageCallback is touched.
	/// </summary>
	public static void openGameCenterFriends(string friends, CallbackWithError callback) {
		Debug.LogError("WebView.openGameCenterFriends(): Game Center is not supported on this platform");
	}

	public static void get(string url) {
		get (url, null);
	}

	public static void setTitle(string title) {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments = { title };
				activity.Call ("webViewSetTitle", arguments);
			}
		}
	}

	public static void get(string url, CallbackWithError callback) {
		get (url, null, callback);
	}
	
	/// <summary>
	/// webViewGet receives one argument, or two when a title is given.
	/// </summary>
	public static void get(string url, string title, CallbackWithError callback) {
		messageCallback = callback;
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments;
				if (title != null) {
					arguments = new object[2] { url, title };
				} else {
					arguments = new object[1] { url };
				}
				activity.Call ("webViewGet", arguments);
			}
		}
	}

	public static void post(string url, string postData, CallbackWithError callback) {
		post (url, postData, null, callback);
	}
	
	/// <summary>
	/// postData is passed through unencoded, so callers escape it themselves as the friends methods
	/// do; webViewPost receives two arguments, or three with a title.
	/// </summary>
	public static void post(string url, string postData, string title, CallbackWithError callback) {
		messageCallback = callback;
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				object[] arguments;
				if (title != null) {
					arguments = new object[3] { url, postData, title };
				} else {
					arguments = new object[2] { url, postData };
				}
				activity.Call ("webViewPost", arguments);
			}
		}
	}

	/// <summary>
	/// messageCallback is left as is here; only a close message reaching onMessage clears it.
	/// </summary>
	public static void close() {
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
				activity.Call ("webViewClose");
			}
		}
	}

}
