/*
 * Runs the profile icon picker: six preset buttons and the Twitter and Facebook slots get icons,
 * and a check mark sits on whichever one matches the user's current image. A tap asks the user
 * settings model to save that image, and the mark moves once the reply holds data. The opener must
 * call SetDelegate first, because OnDestroy calls back into that panel so it rebuilds its own
 * icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class ChangeProfileController : MonoBehaviour
{
	public UIButton[] buttons;
	public UIButton iconTwitter;
	public UIButton iconFacebook;
	public Transform checkMark;
	
	private UIInteractivePanel thisPanel;
	private StatusPanelViewController panelViewController;
	private Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
	private UIManager uiManager;
	
	/// <summary>
	/// Read per user from PlayerPrefs under the TWITTER or FACEBOOK key plus the user id; GetInt
	/// yields 0 when the key is missing, which the slot setup treats as not connected.
	/// </summary>
	private int twitterStateIndex;
	public int facebookStateIndex;
	/// <summary>
	/// Set only when the service returns a profile image URL; while it is empty, tapping the slot
	/// sends the user to settings instead of saving.
	/// </summary>
	private string twitterImage = string.Empty;
	private string facebookImage = string.Empty;
	
	public const string TWITTER = "ConnectTwitter";
	public const string FACEBOOK = "ConnectFacebook";
	
	private static float ICON_SCALE = 0.78125f;
	
	public virtual void Awake()
	{
		thisPanel = GetComponent("UIInteractivePanel") as UIInteractivePanel;
	}
	
	public virtual void Start()
	{
		twitterStateIndex = PlayerPrefs.GetInt(TWITTER + GameModels.user.UserId());
		facebookStateIndex = PlayerPrefs.GetInt (FACEBOOK + GameModels.user.UserId());
		
		// Only the first six buttons are wired and given icons, button i getting Images/Status/i,
		// so the index doubles as the stored image value.
		for(int i = 0; i < 6; i ++) {
			UIButton button = buttons [i];
			button.SetValueChangedDelegate (OnButtonClick);
			
			setAvater(i, button.transform);
		}
		
		setAvaterTwitter();
		setAvaterFacebook();
		
		string image = GameModels.user.Image();
		SetCheckMark(image);
		
		
		uiManager = UIManager.instance;
		thisPanel.BringIn();
	}
	
	public virtual void OnDestroy()
	{
		for(int i = 0; i < buttons.Length; i ++) {
			UIButton button = buttons [i];
			button.RemoveValueChangedDelegate (OnButtonClick);
		}
		
		panelViewController.OnCloseWindow();
	}
	
	public virtual void SetDelegate (StatusPanelViewController panelVC)
	{
		panelViewController = panelVC;
	}

	void setAvater (int index, Transform btm)
	{
		GameObject image = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/" + index, new Vector3(0, 0, -1), btm, "GUI");
		image.name = "icon" + index;
		image.transform.localScale *= ICON_SCALE;
	
	}
	
	void setAvaterTwitter ()
	{
		GameObject image;
		
		// Layers go onto the slot's child named image: the loading sprite at z -1, the blank at -2
		// and the downloaded picture at -3.
		Transform imageTrans = iconTwitter.transform.Find("image");
		
		image = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/loading", new Vector3(0, 0, -1), imageTrans.transform, "GUI");
		image.name = "iconTwitter";
		image.transform.localScale *= ICON_SCALE;
		
		if (twitterStateIndex == 0) {
			image = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/blank", new Vector3(0, 0, -2), imageTrans.transform, "GUI");
			image.transform.localScale *= ICON_SCALE;
		} else {
			// The callback stores the URL and starts the download; if that URL is the user's
			// current image, it also moves the check mark onto this slot.
			Twitter.getProfileImage ((data) => {
				if (object.Equals(data["status"], "ok")) {
					twitterImage = data["image"] as string;
					StartCoroutine( ProfileIconLoad(twitterImage, imageTrans.transform));
					
					if (twitterImage == GameModels.user.Image()) {
						checkMark.localPosition = iconTwitter.transform.localPosition;
					}
				}
			});
		}
	}
	
	void setAvaterFacebook ()
	{
		GameObject image;
		
		Transform imageTrans = iconFacebook.transform.Find("image");
		
		image = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/loading", new Vector3(0, 0, -1), imageTrans.transform, "GUI");
		image.name = "iconFacebook";
		image.transform.localScale *= ICON_SCALE;
		
		if (facebookStateIndex == 0) {
			image = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/blank", new Vector3(0, 0, -2), imageTrans.transform, "GUI");
			image.transform.localScale *= ICON_SCALE;
		} else { 
			Facebook.getProfileImage ((data) => {
				if (object.Equals(data["status"], "ok")) {
					facebookImage = data["image"] as string;
					StartCoroutine( ProfileIconLoad(facebookImage, imageTrans.transform));
					if (facebookImage == GameModels.user.Image()) {
						checkMark.localPosition = iconFacebook.transform.localPosition;
					}
				}
			});
		}
	}
	
	public virtual IEnumerator ProfileIconLoad(string url, Transform target)
	{
		WWW www = new WWW(url);
		
		yield return www;
		
		Texture2D tex = new Texture2D(50, 50);
		tex.LoadImage(www.bytes);
		www.Dispose();
		
		var icon = GameObjectUtil.InstantiateSpriteFromTexture(tex, new Vector3(0, 0, -3), target.transform, "GUI");
		icon.name = "iconService";			
	}
	
	public virtual void OnShieldClick ()
	{
	}
	
	public virtual void CloseButtonTap ()
	{
		StartCoroutine(Close ());
	}
	
	public virtual IEnumerator Close ()
	{
		SoundManager.SE("cancel_back");
		
		thisPanel.Dismiss();
		
		// After the panel dismisses, waits half a second, then broadcasts false so the status
		// panel hides its shield, and destroys the window, which runs OnDestroy.
		yield return new WaitForSeconds(0.5f);
		
		EventDispatcher.dispatchEvent<bool>("ProfileWindowEvent", false);
		Destroy(this.gameObject);
	}
	
	public virtual void OnButtonClick (IUIObject obj)
	{
		Debug.Log("OnButtonClick:" + obj);
		// FindIndex returns -1 for a button not in the array; the index string, such as "3",
		// becomes the saved image value.
		int index = FindIndex (obj as UIButton);
		Debug.Log("index : " + index);
		var image = index.ToString();
		
		GameModels.user_setting.CallSetImage(
			image,
			new HashtableCallable((data) => {
				// With a null reply the check mark stays where it was.
				if (data != null) {
					SetCheckMark(index);
				}
			})
		);
	}
	
	public virtual void IconTwitterTap ()
	{
		if (twitterImage == string.Empty) {
			SceneController.StatusToSetting();
		} else {
			GameModels.user_setting.CallSetImage (twitterImage, new HashtableCallable((data)=>{
				if (data != null) {
					checkMark.localPosition = iconTwitter.transform.localPosition;
				}
			}));
		}
	}

	public virtual void IconFacebookTap ()
	{		
		if (facebookImage == string.Empty) { 
			SceneController.StatusToSetting();
		} else {
			GameModels.user_setting.CallSetImage (facebookImage, new HashtableCallable((data)=>{
				if (data != null) {
					checkMark.localPosition = iconFacebook.transform.localPosition;
				}
			}));
		}
		
	}
	
	int FindIndex(UIButton btn)
	{
		for (var i = 0; i < buttons.Length; i++) {
			if (buttons[i] == btn) {
				return i;
			}
		}
		return -1;
	}
	
	void SetCheckMark (int index)
	{
		checkMark.localPosition = buttons[index].transform.localPosition;
	}

	void SetCheckMark (string image)
	{
		// Preset images are single characters like "3", which parse to button index 3; longer
		// values are service URLs, whose mark the service callbacks place instead.
		if (image.Length > 1) {
			return;
		}
		SetCheckMark (UnityScript.Lang.UnityBuiltins.parseInt(image));
	}
}
