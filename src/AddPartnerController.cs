/*
 * Drives the add-partner screen. Open and Slide toggle addPartnerPanel through openFlag. The
 * social buttons log in and show a friends list. Entering an ID runs OkButtonTap, then Validate,
 * then FindAndOffer, then GoToAnime; GoToEnd then clears the field and returns to ButtonsPanel.
 * Start must run before Open, because Open on Android reads the button position that Start
 * captures. Closing the panel dispatches AddPartnerEvent with false, an event this component also
 * listens for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using Boo.Lang;
using System.Text.RegularExpressions;

[Serializable]
public class AddPartnerController : MonoBehaviour
{
	public UIInteractivePanel addPartnerPanel;
	public UIPanelManager panels;
	public UIPanelManager naviPanels;
	public AddPartnerAlertController addPartnerAlertController;
	public UITextField idInput;
	public UIButton gameCenterButton;
	public UIButton nicknameButton;
	public Animation addPartnerDoneAnime;
	
	/// <summary>
	/// True while addPartnerPanel is brought in. Slide flips it on every call, so each call does
	/// the opposite of the previous one.
	/// </summary>
	private bool openFlag = false;
	/// <summary>
	/// Local position of gameCenterButton at Start. Open reuses it to rearrange the buttons on
	/// Android.
	/// </summary>
	private Vector3 gameCenterButtonV3;
	
	static private string LOGIN_LENGTH_ERROR = "Must be 5 to 12 charactors.";
	public virtual void Start()
	{
		// Paired with the matching removeEventListener in OnDestroy.
		EventDispatcher.addEventListener("AddPartnerEvent", this, "AddPartnerEvent");
		gameCenterButtonV3 = gameCenterButton.transform.localPosition;
		panels.BringIn("ButtonsPanel");
	}
	public virtual void OnDestroy()
	{
		EventDispatcher.removeEventListener("AddPartnerEvent", this, "AddPartnerEvent");
	}
	public virtual void Format()
	{
		idInput.Text = string.Empty;
	}
	public virtual void AddPartnerEvent(bool flag)
	{
	}
	public virtual void Open()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// On Android the game-center button keeps its x and y but moves to z 15, and the
			// nickname button takes the game-center button's original position.
			gameCenterButton.transform.localPosition = new Vector3(gameCenterButtonV3.x, gameCenterButtonV3.y, 15);
			nicknameButton.transform.localPosition = new Vector3(gameCenterButtonV3.x, gameCenterButtonV3.y, gameCenterButtonV3.z);
		}
		naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Auto);
		Slide();
	}
	/// <summary>
	/// Closing dispatches AddPartnerEvent false; opening dispatches nothing. The sound plays in
	/// both directions.
	/// </summary>
	public virtual void Slide()
	{
		SoundManager.SE("popup_list");
		if(openFlag)
		{
			addPartnerPanel.Dismiss();
			openFlag = false;
			EventDispatcher.dispatchEvent("AddPartnerEvent", false);
		}
		else
		{
			addPartnerPanel.BringIn();
			openFlag = true;
		}
	}
	public virtual void CloseButtonTap()
	{
		// Slide toggles, so this closes the panel only because it is expected to be open here.
		Slide();
		panels.BringIn("ButtonsPanel", UIPanelManager.MENU_DIRECTION.Forwards);
		EventDispatcher.dispatchEvent<bool>("ShieldEvent", false);
	}
	
	/// <summary>
	/// The PlayerPrefs key is type followed by the user id, holding 1 or 0. For example, type
	/// "ConnectTwitter" and id "123" give key "ConnectTwitter123" = 1.
	/// </summary>
	private void setSocialSetting(string type, bool isConnected)
	{
		int value = isConnected ? 1 : 0;
		
		PlayerPrefs.SetInt(RuntimeServices.op_Addition(type, GameModels.user.UserId()), value);
	}
	
	public virtual void TwitterButtonTap()
	{
		SoundManager.SE("select");
		Twitter.SHARE_MESSAGE = ((string)(WordManager.W89[GameModels.user.Language()]));
		Twitter.login(delegate(object err)
		{
			// A null err means the login succeeded: the connection flag is stored before the
			// friends list opens. Its reply is only logged.
			if(RuntimeServices.EqualityOperator(err, null))
			{
				setSocialSetting("ConnectTwitter", true);
				Twitter.showFriends(delegate(string error, string message)
				{
					Debug.Log(RuntimeServices.op_Addition("WebView message: ", message));
				});
			}
			else
			{
				Debug.LogError(RuntimeServices.op_Addition("Twitter login error:", err));
			}
			
		});
	}
	
	public virtual void FacebookButtonTap()
	{
		SoundManager.SE("select");
		Facebook.SHARE_MESSAGE = ((string)(WordManager.W89[GameModels.user.Language()]));
		Facebook.login(delegate(string err, object data)
		{
			// Same flow as the Twitter handler, but here err is a string and data is not used.
			if(RuntimeServices.EqualityOperator(err, null))
			{
				setSocialSetting("ConnectFacebook", true);
				Facebook.showFriends(delegate(string error, string message)
				{
					Debug.Log(RuntimeServices.op_Addition("WebView message: ", message));
				});
			}
			else
			{
				Debug.LogError(RuntimeServices.op_Addition("Facebook login error: ", err));
			}
		});
	}
	public virtual void OpenFeintButtonTap()
	{
		SoundManager.SE("select");
		// The flag is written before any page opens, whether or not an invite is sent.
		setSocialSetting("ConnectOpenFeint", true);
		// Shows the invite page where it is supported; otherwise shows the friends list for
		// OpenFeint.playerId.
		if(OpenFeint.isInviteScreenSupported())
		{
			OpenFeint.showInvitePage();
			Debug.Log("iPhone invite page");
		}
		else
		{
			OpenFeint.showFriends(OpenFeint.playerId, delegate(string error, string message)
			{
				Debug.Log(RuntimeServices.op_Addition("Android WebView message: ", message));
			});
		}
	}
	public virtual void GameCenterButtonTap()
	{
		if(GameCenter.isAvailable())
		{
			// The login callback does not inspect err; it always opens the friends list.
			GameCenter.login(delegate(string err, object data)
			{
				GameCenter.showFriends(delegate(string error, string message)
				{
					Debug.Log(RuntimeServices.op_Addition("WebView message: ", message));
				});
			});
		}
	}
	public virtual void NicknameButtonTap()
	{
		SoundManager.SE("select");
		panels.BringIn("NicknamePanel");
		naviPanels.BringIn("NaviNicknamePanel");
	}
	public virtual void BackButtonTap()
	{
		SoundManager.SE("cancel_back");
		panels.BringIn("ButtonsPanel", UIPanelManager.MENU_DIRECTION.Forwards);
		naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
	}
	public virtual void OkButtonTap()
	{
		// An empty ID, the user's own name, or a failed Validate each play cant_select and stop.
		// Only Validate also shows a field error.
		if(idInput.Text == string.Empty)
		{
			SoundManager.SE("cant_select");
		}
		else if(idInput.Text == GameModels.user.Name())
		{
			SoundManager.SE("cant_select");
		}
		else if(Validate())
		{
			SoundManager.SE("decide");
			FindAndOffer();
		}
		else
		{
			SoundManager.SE("cant_select");
		}
	}
	public virtual void FindAndOffer()
	{
		// Two chained server calls. CallFind looks up the typed text; on status "ok", the found
		// user's "id" goes to CallOffer. A non-"ok" status from either call shows that reply's
		// "message" through addPartnerAlertController.Error.
		GameModels.partner.CallFind(idInput.Text, new HashtableCallable(delegate(Hashtable data)
		{
			if(RuntimeServices.EqualityOperator(data["status"], "ok"))
			{
				Hashtable user = (Hashtable) data["user"];
				string id = (string) user["id"];
				string nickname = (string) user["name"];
				string imageUrl = (string) user["image"];
				GameModels.partner.CallOffer(id, new HashtableCallable(delegate(Hashtable data_offer)
				{
					if(RuntimeServices.EqualityOperator(data_offer["status"], "ok"))
					{
						GoToAnime();
					}
					else
					{
						addPartnerAlertController.Error((string) data_offer["message"]);
					}
				}));
			}
			else
			{
				addPartnerAlertController.Error((string) data["message"]);
			}
		}));
	}
	
	public virtual void GoToAnime()
	{
		panels.BringIn("AnimePanel");
		naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Auto);
		addPartnerDoneAnime.Play();
		// GoToEnd runs as a coroutine, so the animation plays while it waits.
		StartCoroutine_Auto(GoToEnd());
	}
	public virtual IEnumerator GoToEnd()
	{
		// After two seconds, BackButtonTap is reused to return to ButtonsPanel and close the navi
		// panel.
		yield return new WaitForSeconds(2);
		Format();
		BackButtonTap();
	}
	protected virtual bool Validate()
	{
		bool valid = true;
        if (!Is5to12Text(idInput.Text))
        {
            // The error is shown by the TextFieldUtil attached to idInput's object.
            GetTFUtil(idInput).ShowError(LOGIN_LENGTH_ERROR);
            valid = false;
		}
		return valid;
	}

    private TextFieldUtil GetTFUtil(UITextField tf)
    {
        return tf.GetComponent<TextFieldUtil>();
    }
    private bool Is5to12Text(string str)
    {
        // The ID must be 5 to 12 characters, each a letter, digit, ".", "_", "%", "+" or "-", in
        // any case. "Bob_99" passes; "abc" (3 characters) and "a b c d e" (spaces) fail.
        return Regex.IsMatch(str, @"^[A-Z0-9._%+-]{5,12}$", RegexOptions.IgnoreCase);
    }
    public virtual void Main()
	{
	}
}
