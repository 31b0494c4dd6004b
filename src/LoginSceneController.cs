/*
 * Runs the login scene. It waits for the server socket, then either logs in with stored
 * credentials or lets the player do so, checks the client version, and loads the player's data
 * before the game starts. Server events arrive through EventDispatcher listeners, and replies
 * arrive as callbacks, so each step starts only when the previous reply returns. Alerts opened
 * here call back into AlertOk, which uses the alert's data to decide between opening a store link
 * and returning to the login scene.
 */
using UnityEngine;
using System;
using System.Collections;

using Boo.Lang;

[Serializable]
public class LoginSceneController : MonoBehaviour
{
	[NonSerialized]
	public LoginSceneController.State state;
	[NonSerialized]
	public bool autoLogin;
	[NonSerialized]
	public GameObject loginButton;
	[NonSerialized]
	public GameObject signupButton;

	public static new string CONNECT_FAILED = "We have failed in connecting to the server. Please try again.";
	
	public static new string CONNECT_FAILED2 = "We have failed in conncetting to the server. Please check your network settings and try again.";
	
	public static new string iOS_URL = "http://itunes.apple.com/app/idYOUR_APP_ID?mt=8";
	
	public static new string ANDROID_URL = "https://market.android.com/details?id=YOUR_PACKAGE_ID";
	/// <summary>
	/// Picks what OnGUI draws. It is 0 until the socket is ready, 1 once onSocketReady runs, and 2
	/// after all data has loaded without auto login. Any other value draws nothing inside the area.
	/// </summary>
	private int isReady = 0;
	/// <summary>
	/// Static, so every instance shares it through IsInitializing. It is true from an auto-login
	/// server init until the socket is ready or the connection fails.
	/// </summary>
	private static bool isInitializing = false;
	
	public static new bool IsInitializing ()
	{
		return isInitializing;
	}

	public virtual void Start ()
	{
		// OnDestroy removes these three listeners with the same names, so a destroyed controller
		// stops receiving events.
		EventDispatcher.addEventListener ("socketReady", this, "onSocketReady");
		EventDispatcher.addEventListener ("update", this, "onServerUpdate");
		EventDispatcher.addEventListener ("connectFailed", this, "onConnectFailed");
		if (autoLogin) {
			ActiveButtons (false);
			LoginSceneController.isInitializing = true;
			GameServer.init ();
		}
	}

	public virtual void OnDestroy ()
	{
		Debug.Log ("DESTROY OPENING SCENE");
		EventDispatcher.removeEventListener ("socketReady", this, "onSocketReady");
		EventDispatcher.removeEventListener ("update", this, "onServerUpdate");
		EventDispatcher.removeEventListener ("connectFailed", this, "onConnectFailed");
	}

	public virtual void OnGUI ()
	{
		GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height));
		if (this.isReady == 0) {
			this.OnGUILoading ();
		} else if (this.isReady == 1) {
			this.OnGUILogin ();
		} else if (this.isReady == 2) {
			this.OnGUIGameStart ();
		}
		GUILayout.EndArea ();
	}
	public virtual void OnGUILoading ()
	{
		
		if (this.autoLogin) {
			return;
		}
		// Pushes the button down so that, with its 80-pixel minimum height, it fills the bottom 80
		// pixels of the screen.
		GUILayout.Space (Screen.height - 80);
		if (GUILayout.Button ("Server INIT", GUILayout.MinHeight (80))) {
			GameServer.init ();
		}
	}

	public virtual void OnGUILogin ()
	{
		
	}

	public virtual void Login (string login, string password)
	{
		GameModels.auth.CallLogin (login, password, new HashtableCallable ((Hashtable data) =>  {
			this.onLoginResult (data);
		}));
	}

	public virtual void Login ()
	{
		String login = AuthModel.GetLogin ();
		String password = AuthModel.GetPassword ();
		this.Login (login, password);
	}

	public virtual void ActiveButtons (bool b)
	{
		this.loginButton.active = b;
		this.signupButton.active = b;
	}

	public virtual void OnGUIGameStart ()
	{
		GUILayout.Space (Screen.height - 80);
		if (GUILayout.Button ("Start Game", GUILayout.MinHeight (80))) {
			SoundManager.SE ("select");
			this.GotoMapScene ();
		}
	}

	private void GotoMapScene ()
	{
		SceneController.LoadingToTop ();
	}

	public virtual void onLoadingCompleteEvent (object data)
	{
		Debug.Log ("onLoadingCompleteEvent came");
	}

	public virtual void onSocketReady (object dat)
	{
		LoginSceneController.isInitializing = false;
		LoadingShield.Off ();
		this.isReady = 1;
		if (!AuthModel.IsLogin ()) {
			this.ActiveButtons (true);
		}
		VersionModel version_model = new VersionModel ();
		version_model.CheckMasterDataCache ();
		// If the socket server check fails, the whole server init is repeated. If it passes, a
		// stored login is used only when autoLogin is set.
		version_model.CallWhichSocketServer (new CallableAction<bool> ((bool is_ok) =>  {
			if (is_ok) {
				if (this.autoLogin && AuthModel.IsLogin ()) {
					this.Login ();
				}
			} else {
				GameServer.init ();
			}
		}));
	}

	public virtual void onLoginResult (Hashtable data)
	{
		// Only the exact status "error" counts as a failure. Any other status, including a missing
		// one, takes the success path.
		if ((data["status"] as string) == "error") {
			Debug.Log ("login failed");
			this.ActiveButtons (true);
		} else {
			
			GameModels.auth.OnLogin (data);
			// Purchase setup and score reporting run alongside the version check and do not gate
			// the init calls. The purchase status is stored as -1 on failure and 1 on success.
			PurchaseManager.setup ((err, data) =>  {
				if (err != null) {
					Debug.Log ("PurchaseManager.setup error: " + err);
					GameModels.user.PurchaseManagerStatus (-1);
				} else {
					Debug.Log ("PurchaseManager.setup success");
					GameModels.user.PurchaseManagerStatus (1);
				}
			});
			if (GameCenter.isAvailable ()) {
				GameCenter.login ((err, data) =>  {
					GameCenter.reportScore ("01", 15L);
					OpenFeint.reportScore ("YOUR_OPENFEINT_LEADERBOARD_ID", 15L);
					
				}); 
			}
			
			VersionModel version_model = new VersionModel ();
			version_model.CallLatest (new CallableAction<string> ((string version) =>  {
				Debug.Log ("local v:" + GameModels.api_version + " api v:" + version);
				VersionModel.VersionStatus version_status = VersionModel.CheckVersion (version, GameModels.api_version);
				Debug.LogWarning (version_status);
				// Same, patch and waiting-accept versions go on to load data. Every other status
				// opens the update alert instead.
				switch (version_status) {
				case VersionModel.VersionStatus.SAME_VERSION:
					// FALLTHROUGH
				case VersionModel.VersionStatus.PATCH_UPDATE:
					// FALLTHROUGH
				case VersionModel.VersionStatus.WAITING_ACCEPT:
					this.callInit ();
					break;
				default:
					this.aleatUpdate ();
					break;
				}
			}));
			
		}
	}
	
	private void callInit ()
	{
		// Each request is sent only from the previous one's callback. This loads spot list, init,
		// title list, relay claimable, active quests, available cargo and decoration list strictly
		// in that order, and none of their results is used here. After the last reply, the scene
		// goes to the map with auto login, or shows the Start Game button otherwise.
		GameModels.spot.CallList (new HashtableCallable ((Hashtable data) =>  GameModels.init.CallInit (new HashtableCallable ((Hashtable data2) => GameModels.title.CallList (new HashtableCallable ((Hashtable a) => GameModels.relay.CallClaimable (new HashtableCallable ((Hashtable data3) => GameModels.quest.CallActive (new CallableAction<System.Collections.Generic.List<QuestModel.ActiveQuest>> ((System.Collections.Generic.List<QuestModel.ActiveQuest> quests) => GameModels.cargo.CallAvailable(new CallableAction<System.Collections.Generic.Dictionary<int, CargoModel.Cargo>>((System.Collections.Generic.Dictionary<int, CargoModel.Cargo> cargos) => GameModels.decoration.CallList (new CallableAction<object> ((object val) =>  {
									if (this.autoLogin) {
										this.GotoMapScene ();
									} else {
										this.isReady = 2;
									}
								}))))))))))))));
	}
	
	public virtual void onServerUpdate (object val)
	{
		Debug.Log ("onUpdate: " + JSON.JsonEncode (val));
	}
	
	public virtual void onConnectFailed (object val)
	{
		// A failed connection ends initialization, lifts the loading shield and shows an alert
		// whose OK returns to the login scene.
		LoginSceneController.isInitializing = false;
		LoadingShield.Off ();
		this.logout ();
	}
	
	private void aleatUpdate ()
	{
		
		Debug.Log ("VersionNeedUpdate");
		string market_name = null;
		string dl_url = null;
		// The store link and name come from the platform. Any platform other than Android or
		// iPhone gets the iTunes entry.
		if (Application.platform == RuntimePlatform.Android) {
			dl_url = LoginSceneController.ANDROID_URL;
			market_name = "Android market";
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			dl_url = LoginSceneController.iOS_URL;
			market_name = "App store";
		} else {
			dl_url = "itms://itunes.com/apps/gogocargo";
			market_name = "iTunes";
		}
		
		string upgrade_message = "GO GO CARGO has been updated to new Ver. Please DL at " + market_name + ".";
		
		// The "url" entry in the alert data makes AlertOk open the link rather than return to
		// login.
		AlertController.GetInstance ().OpenAlert ("ServerError", this,
				new Hash() {
				{"message", upgrade_message},
				{"url", dl_url},
				}
		                                         );
	}
	
	private void logout ()
	{
		AlertController.GetInstance ().OpenAlert ("ServerError", this,
				new Hash() {
				{"message", WordManager.W94 [GameModels.user.Language ()]},
				}
		                                         );
	}
	
	public virtual void AlertOk (Hashtable alert)
	{
		// Alerts from logout carry no "url", so their OK closes every alert and reloads the login
		// scene.
		var alertdata = alert ["data"] as Hashtable;
		
		if (alertdata.ContainsKey ("url")) {
			AlertController.GetInstance ().CloseAlert ();
			Application.OpenURL (alertdata["url"] as string);
			return;
		}
		AlertController.GetInstance ().CloseAllAlert ();
		SceneController.BackToLogin ();
		
	}

	public virtual void Main ()
	{
		
	}
	[Serializable]
	public enum State
	{
		TOP,
		LOGIN,
		SINGUP
	}
}
