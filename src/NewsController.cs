/*
 * Controls the news panel and its button: CheckIcon slides the button to one of two positions
 * depending on whether the user has notifications, and Open and Close show and hide the list
 * panel. Flags block repeated taps and track whether the OK-all button is shown, which is animated
 * in or out based on whether the list has an OK button. A static instance lets NewsUpdate refresh
 * the button from anywhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class NewsController : MonoBehaviour
{
	public UIInteractivePanel             newsPanel;
	public NewsListController             newsListController;
	public UIButton                       newsButton;
	public UIBtnChangePanel               okAllButton;
	public SpriteText                     countText;
	
	private bool openFlag = false;
	private bool newsButtonTapFlag = false;
	private bool okAllTapFlag = false;
	private bool showOkAllButton = false;
	
	private static NewsController instance;
	
	public virtual void Awake()
	{
		// The first component to wake keeps the slot; later ones do not replace it.
		if (instance) return;
		instance = this;
	}
	
	public static NewsController Instance()
	{
		return instance;
	}
	
	public virtual IEnumerator Start()
	{
		EventDispatcher.addEventListener ("MapResultsLevelupEvent", this, "MapResultsLevelupEvent");
		EventDispatcher.addEventListener ("NewsFormatEvent", this, "NewsFormatEvent");
		
		// CheckIcon runs 0.1 seconds after the listeners are registered.
		yield return new WaitForSeconds(0.1f);
		CheckIcon();
	}
	
	public virtual void OnDestroy()
	{
		EventDispatcher.removeEventListener ("MapResultsLevelupEvent", this, "MapResultsLevelupEvent");
		EventDispatcher.removeEventListener ("NewsFormatEvent", this, "NewsFormatEvent");
	}
	
	public virtual void MapResultsLevelupEvent(LevelUpResponse response)
	{	
	 	Close ();
	}
	
	public virtual void NewsFormatEvent(bool flag)
	{	
	 	newsListController.ListFormat();
	}
	
	public virtual void CheckIcon()
	{
		List<UpdateModel.BaseUpdate> notifications = GameModels.user.Notifications();
	    // One or more notifications move the button to local x -48, none to -100, each over one
	    // second.
	    if (notifications.Count > 0)
		{
			iTween.MoveTo(newsButton.gameObject, new Boo.Lang.Hash { {"x", -48}, {"time", 1}, {"islocal", true} });
		}else{
			iTween.MoveTo(newsButton.gameObject, new Boo.Lang.Hash { {"x", -100}, {"time", 1}, {"islocal", true} });
		}
	}

	public virtual IEnumerator Open()
	{
		// openFlag is set before the 0.5-second wait, so taps during the wait cannot start a
		// second open.
		if(openFlag) yield break;
		openFlag = true;
		newsListController.ResetStartIndex();
		yield return new WaitForSeconds(0.5f);
		newsPanel.BringIn();
	}

	public virtual void Close()
	{
		if(showOkAllButton)
		{
			AnimeUtil.Play(okAllButton.gameObject, "OkAllButtonAnimeDismiss");
		}
		okAllTapFlag = false;
		showOkAllButton = false;
		
		// The tap flags are reset even when the panel is not open, so the news button works again
		// after any Close.
		newsButtonTapFlag = false;
		if(!openFlag) return;
		openFlag = false;
		newsListController.ListFormat();
   
		newsPanel.Dismiss();
	}

	public virtual void NewsButtonTap()
	{
		// Ignores further taps until Close clears the flag.
		if(newsButtonTapFlag) return;
		newsButtonTapFlag = true;

		SoundManager.SE ("popup_list");
		EventDispatcher.dispatchEvent<bool> ("MapShieldActiveEvent", true);
		StartCoroutine (Open());
	}
	
	public virtual void CloseButtonTap()
	{
		SoundManager.SE ("popup_list");
		EventDispatcher.dispatchEvent<bool> ("MapShieldActiveEvent", false);
		Close();
		CheckIcon();
	}

	public virtual bool OkAllButtonTapFlag(){
		return okAllTapFlag;
	}

	public virtual void OkAllButtonTap(){
		// Runs once until SetNotOkAllButtonTapFlag or Close clears the flag.
		if(okAllTapFlag) return;
		showOkAllButton = false;
		okAllTapFlag = true;
		AnimeUtil.Play(okAllButton.gameObject, "OkAllButtonAnimeDismiss");
		
		newsListController.OkAll();
	}
	
	public virtual void SetNotOkAllButtonTapFlag(){
		okAllTapFlag = false;
	}

	public virtual void ShowOkAllButton()
	{
		if(showOkAllButton) return;
		
		if(newsListController.HaveOkButton())
		{
			AnimeUtil.Play(okAllButton.gameObject, "OkAllButtonAnime");
			showOkAllButton = true;
		}
	}
	
	public virtual void HideOkAllButton()
	{
		if(!showOkAllButton) return;
		
		if(!newsListController.HaveOkButton())
		{
			AnimeUtil.Play(okAllButton.gameObject, "OkAllButtonAnimeDismiss");
			showOkAllButton = false;
		}
	}
	
	public virtual bool IsShowOkAllButton(){
		return showOkAllButton;
	}
	
	public static void NewsUpdate()
	{
		// A no-op until some NewsController has woken.
		if (instance == null) return;
		instance.News();
	}
	
	public virtual void News()
	{
		CheckIcon();
	}
}
