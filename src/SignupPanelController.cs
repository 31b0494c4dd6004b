/*
 * Handles signup. It validates the nickname, password and optional email locally, registers with
 * the user-setting model, then logs straight in with the same credentials. After a successful
 * login it plays the opening animation with input locked. Only when the animation finishes does it
 * pass the saved login reply to the LoginSceneController and unlock input. Server error codes are
 * shown on the field they concern.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;

[Serializable]
public class SignupPanelController : MonoBehaviour
{
	public UITextField gameName;
	public UITextField password;
	public UITextField email;
	[NonSerialized]
	public LoginSceneController loginSceneController;
	[NonSerialized]
	public UIPanelManager topPanelManager;
	[NonSerialized]
	public OpeningController openingAnimationPrefab;
	/// <summary>
	/// Holds the login reply between the login callback and OnAnimationFinish. Every login reply
	/// overwrites it, failed ones too.
	/// </summary>
	private Hashtable loginResult;

	public virtual void OnDestroy ()
	{
		password.Text = string.Empty;
	}

	public virtual void OnOkButtonClick ()
	{
		Debug.Log ("OnOkButtonClick");
		// Nothing is sent to the server unless every local check passes.
		if (Validate ()) {
			signup ();
		} else {
			ShowMiss (true);
		}
		
	}
	
	public virtual void OnTermsOfServiceButtonClick ()
	{
		gotoWebView ("http://game-site.example/terms/", "Terms of Service");
	}
	
	public virtual void OnPrivacyPolicyButtonClick ()
	{
		gotoWebView ("http://game-site.example/privacy/", "Privacy Policy");
	}
	
	private void gotoWebView (string url, string title)
	{
		Debug.Log ("goto webview:" + url + " title:" + title);
		WebView.get (url, title, (error, message) =>  {
			Debug.Log ("WebView closed with message: " + message);
			
		});
	}
	
	protected virtual void signup ()
	{
		String hashed = GameServer.MakeHashedPassword (gameName.Text, password.Text);
		// A passing registration reply leads into Login with the same nickname and password. The
		// hashed password is computed again there.
		GameModels.user_setting.CallRegister (gameName.Text, hashed, email.Text, new HashtableCallable ((Hashtable data) =>  {
			if (ServerModel.CheckStatus (data)) {
				Login ();
			} else {
				ShowMiss (true);
				string message = data ["message"] as string;
				string error = data ["error"] as string;
				Debug.LogWarning ("ERROR:" + error);
				if (error == "LoginIsTaken") {
					Debug.LogWarning ("LoginIsTaken");
					GetTFUtil (gameName).ShowError ("Nickname already exists");
				}else if (error == "LoginNameIsTaken") {
					Debug.LogWarning ("LoginNameIsTaken");
					GetTFUtil (gameName).ShowError ("User has already been registered");
				}else if (error == "EmailIsAlreadyUsed") {
					Debug.LogWarning ("EmailIsAlreadyUsed");
					GetTFUtil (email).ShowError ("Email already registered");
				}else{
					Debug.LogWarning ("OTHER ERROR:" + error);
					GetTFUtil (gameName).ShowError (message);
					GetTFUtil (password).ShowError (message);
					GetTFUtil (email).ShowError (message);
				}
			}
		}));
	}

	protected virtual void Login ()
	{
		String hashed = GameServer.MakeHashedPassword (gameName.Text, password.Text);
		GameModels.auth.CallLogin (gameName.Text, hashed, new HashtableCallable ((Hashtable data) => {
			if (ServerModel.CheckStatus (data)) {
				topPanelManager.BringIn ("TopPanel");
				loginSceneController.ActiveButtons (false);
				// Only a successful login starts the animation, so only then does
				// OnAnimationFinish forward the stored reply. A failed reply is stored but never
				// forwarded.
				StartOpening ();
			} else {
				GetTFUtil (gameName).ShowError ("Nickname or password mismatch");
				GetTFUtil (password).ShowError ("Nickname or password mismatch");
			}
			this.loginResult = data;
		}));
	}

	protected virtual void StartOpening ()
	{
		// The animation is placed at z -100 and parented to this panel. It reports its end through
		// the delegate set next.
		OpeningController opening = UnityEngine.Object.Instantiate (
				this.openingAnimationPrefab,
				new Vector3 (0, 0, -100), Quaternion.identity) as OpeningController;
		opening.SetDelegate (this, new CallableAction (this.OnAnimationFinish));
		opening.transform.parent = this.transform;
		//Disable touch-screen
		UIManager.instance.LockInput ();
	}

	public virtual void OnAnimationFinish ()
	{
		// set login result
		loginSceneController.onLoginResult(this.loginResult);
		//Enable touch-screen
		UIManager.instance.UnlockInput ();
	}

	protected virtual bool Validate ()
	{
		bool isOk = true;
		// Is-5-to-12-etxt
		if (!TextVaridateUtil.Is5to12Text (gameName.Text)) {
			Debug.Log ("name is error");
			GetTFUtil (gameName).ShowError ("5-12 characters");
			isOk = false;
		}
		// Is-6-to-128-etxt
		if (!TextVaridateUtil.Is6to128Text (password.Text)) {
			Debug.Log ("password is error");
			GetTFUtil (password).ShowError ("6+ characters");
			isOk = false;
		}
		// Is-mal-address
		if (email.Text.CompareTo(string.Empty) == 0) {
			LogUtil.LogA("Skip Email Address", string.Empty);
		} else {
			if (!TextVaridateUtil.IsMailAddress (email.Text)) {
				Debug.Log ("mail is fail");
				GetTFUtil (email).ShowError ("Invalid email address");
				isOk = false;
			}
		}

		// NG ワードがあるか
		var ngWord = TextVaridateUtil.IsMatchErrorName(gameName.Text);
		// IsMatchErrorName returns an empty string when the name has no NG word. Otherwise it
		// returns the matched word, which is quoted in the error.
		if (ngWord != string.Empty) {
			GetTFUtil (gameName).ShowError ("can't use " + "\"" + ngWord + "\"");
			isOk = false;
		}

		return  isOk;
	}

	protected virtual void ShowMiss (bool b)
	{
	}

	private TextFieldUtil GetTFUtil (UITextField tf)
	{
		return  tf.GetComponent<TextFieldUtil> ();
	}
	
	public virtual void Main ()
	{
		
	}
}
