/*
 * Fills the status panel from title status data and the user model, shows the user's profile icon,
 * and opens the profile picker window when the icon is clicked. A ProfileWindowEvent listener
 * shows the shield while the picker is open and hides it when the picker broadcasts false on
 * closing. When destroyed, the picker calls OnCloseWindow, which rebuilds the icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class StatusPanelViewController : MonoBehaviour
{
	public SpriteText nameLabel;
	public SpriteText levelLabel;
	public SpriteText creditLabel;
	
	public PackedSprite expBar;
	public SpriteText expLabel;
	
	public Transform iconArea;
	public Animation firstAnim;
	
	public SpriteText clearedQuestLabel;
 	public SpriteText blanchesLabel;
 	public SpriteText spDecoLabel;
 	public SpriteText citiesLabel;
 	
 	public ChangeProfileController profileIconWindowFrefab;
 	
 	public GameObject shield;

	/// <summary>
	/// Tracks the displayed icon so UpdateIcon and OnDestroy can remove it; for a URL image it
	/// stays null until the download finishes.
	/// </summary>
	private GameObject icon;
	private float ICON_SCALE = 0.78125f;

	protected ProfileIconFactory iconFactory;
	
	public virtual void Start ()
	{
		EventDispatcher.addEventListener("ProfileWindowEvent", this, "ProfileWindowEvent");
		
		iconFactory = GetComponent("ProfileIconFactory") as ProfileIconFactory;
		
		UpdateIcon();
		
		shield.gameObject.active = false;
	}
	
	public virtual void OnDestroy ()
	{
		EventDispatcher.removeEventListener("ProfileWindowEvent", this, "ProfileWindowEvent");
		
		if (icon) {
			Debug.LogWarning("destroyning icon:" + icon);
			Destroy(icon);
		}
		
	}
	
	public virtual void ProfileWindowEvent(bool flag)
	{
		if (flag) {
			shield.gameObject.active = true;
		} else {
			shield.gameObject.active = false;
		}
	}
	
	public virtual void UpdateIcon()
	{
		if (icon) {
			Destroy(icon);
			icon = null;
		}
		
		var image = GameModels.user.Image();
		Debug.Log(image);
		
		GameObject go = null;

		// A single-character image names a preset sprite, so "2" loads Images/Status/2 at once;
		// anything longer is treated as a URL and loaded by a coroutine that sets icon when it is
		// done.
		if (image.Length > 1) {
			StartCoroutine( ProfileIconLoad(image, iconArea) );
		} else {
			go = GameObjectUtil.InstantiateSpriteFromPath(
				"Images/Status/" + image,
				new Vector3(0, 0, -1),
				iconArea,
				"GUI"
			);
			
			go.name = "icon" + image;
			go.transform.localScale *= ICON_SCALE;
		}
		
		
		this.icon = go;
	}
	
	public virtual IEnumerator ProfileIconLoad(string url, Transform target)
	{
		WWW www = new WWW(url);
		
		yield return www;
		
		Texture2D tex = new Texture2D(50, 50);
		tex.LoadImage(www.bytes);
		
		var icon = GameObjectUtil.InstantiateSpriteFromTexture(tex, new Vector3(0, 0, -3), target.transform, "GUI");
		icon.name = "iconService";
		this.icon = icon;		
	}

	public virtual void UpdateView (Hashtable data)
	{
		var clearedQuest = JSonUtil.GetIntValue(data, "quests");
 		var blanches = JSonUtil.GetIntValue(data, "branches");
 		var spDeco = JSonUtil.GetIntValue(data, "special_decorations");
 		var cities = JSonUtil.GetIntValue(data, "cities");
 		
 		clearedQuestLabel.Text = FormatterUtil.comma(clearedQuest);
 		blanchesLabel.Text = FormatterUtil.comma(blanches);
 		spDecoLabel.Text = FormatterUtil.comma(spDeco);
 		citiesLabel.Text = FormatterUtil.comma(cities);
 		
		var user = GameModels.user;
		
		nameLabel.Text = user.Name();
		levelLabel.Text = FormatterUtil.comma(user.Level());
		creditLabel.Text = FormatterUtil.comma(user.Credit());
		
		//expBar
		int exp = user.Exp();
		int curLevelExp = user.CurrLevelExp();
		int toLevelExp = user.NextLevelExp();
		// Shows progress within the current level: with exp 150, the current level at 100 and the
		// next at 300, the label reads "50 / 200".
		expLabel.Text = FormatterUtil.comma(exp - curLevelExp) + " / " + FormatterUtil.comma(toLevelExp - curLevelExp);
		var rate = user.GetExpRate();
		Vector3 scale = expBar.transform.localScale;
		// The bar's width follows the rate because its x scale is set to it directly.
		scale.x = (float)rate;
		expBar.transform.localScale = scale;
		
		CheckFirstLogin();
	}
	
	public virtual void CheckFirstLogin ()
	{
		// The key defaults to 1 when absent, so the intro animation plays once and later calls
		// find 0.
		var status = PlayerPrefs.GetInt("IS_FIRST_PROFILE", 1);
		if (status > 0) {
			PlayerPrefs.SetInt("IS_FIRST_PROFILE", 0);
			firstAnim.Play();
		}
	}
	
	public virtual void OnClickProfileImage ()
	{
		SoundManager.SE("select");
		
		Debug.Log("OnClickProfileImage");
		
		// Broadcast before the window is created so the shield shows; SetDelegate lets the window
		// call OnCloseWindow on this panel when it is destroyed.
		EventDispatcher.dispatchEvent<bool>("ProfileWindowEvent", true);
		var window = Instantiate(profileIconWindowFrefab, new Vector3(0, 0, 0), Quaternion.identity) as ChangeProfileController;
		window.transform.parent = this.transform;
		window.SetDelegate(this);
	}
	
	public virtual void OnCloseWindow()
	{
		UpdateIcon();
	}
}
