/*
 * Drives the login and password-reset panel. It reads the nickname, password and email fields,
 * calls the auth and user-setting models, and shows errors on the fields through each field's
 * TextFieldUtil. Every login reply, success or not, is passed on to the LoginSceneController, so
 * that reference must be assigned before a login is sent.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;

[Serializable]
public class LoginPanelController : MonoBehaviour
{
	public UITextField gameName;
	public UITextField password;
	public UITextField email;
	[NonSerialized]
	public LoginSceneController loginSceneController;
	[NonSerialized]
	public UIPanelManager topPanelManager;
	[NonSerialized]
	public UIPanelManager loginPanelManager;

	public virtual void OnDestroy ()
	{
		// Clears the typed password when the panel is destroyed so it does not stay in the field.
		password.Text = string.Empty;
	}

	public virtual void OnOkButtonClick ()
	{
		Debug.Log ("OnOkButtonClick");
		Login ();
	}

	public virtual void OnForgotOkButtonClick ()
	{
		Debug.Log ("OnForgotOkButtonClick");
		// The address format is checked locally first, so a malformed address never reaches the
		// server.
		if (TextVaridateUtil.IsMailAddress (email.Text)) {
			GameModels.user_setting.CallRestPassword (email.Text, new HashtableCallable ((Hashtable data) =>  {
			if (ServerModel.CheckStatus (data)) {
				loginPanelManager.BringIn ("reset_complete_panel");
			} else {
				GetTFUtil (email).ShowError ("E-mail not registered");
			}
		
		}));
		} else {
			Debug.Log ("this isn't mail address.");
			GetTFUtil (email).ShowError ("Invalid email address");
		}
	}

	protected virtual void Login ()
	{
		// The password is hashed together with the nickname before sending. The signup panel
		// hashes the same pair in the same way before registering.
		String hashed = GameServer.MakeHashedPassword (gameName.Text, password.Text);
		GameModels.auth.CallLogin (gameName.Text, hashed, new HashtableCallable ((Hashtable data) => {
			if (ServerModel.CheckStatus (data)) {
				topPanelManager.BringIn ("TopPanel");
				loginSceneController.ActiveButtons (false);
			} else {
				GetTFUtil (gameName).ShowError ("Nickname or password mismatch");
				GetTFUtil (password).ShowError ("Nickname or password mismatch");
			}
			// Runs for both outcomes. The scene controller brings its buttons back when the status
			// is "error".
			loginSceneController.onLoginResult (data);
		}));
	}

	protected virtual bool Validate ()
	{
		bool isOk = true;
		// Both checks always run instead of stopping at the first failure, so each bad field shows
		// its own error.
		if (!TextVaridateUtil.Is5to12Text (gameName.Text)) {
			Debug.Log ("name is false");
			GetTFUtil (gameName).ShowError ("5-12 characters");
			isOk = false;
		}
		if (!TextVaridateUtil.Is6to128Text (password.Text)) {
			Debug.Log ("password is false");
			GetTFUtil (password).ShowError ("6+ characters");
			isOk = false;
		}
		return  isOk;
	}

	private TextFieldUtil GetTFUtil (UITextField tf)
	{
		return  tf.GetComponent<TextFieldUtil> ();
	}

	public virtual void Main ()
	{
		
	}
}
