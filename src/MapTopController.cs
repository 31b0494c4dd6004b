/*
 * Runs the map screen's top button bar: it restores the per-user quest on/off state from
 * PlayerPrefs, broadcasts quest visibility, and slides the buttons in and out with iTween. Start
 * picks the quest state (forced off until the "TutorialShipping" tutorial is finished), sets the
 * toggle, announces it through QuestShow, then waits half a second before sliding the buttons in.
 * Each tap handler except the quest toggle has its own flag that blocks repeat taps until
 * ButtonsOn clears them. The static WipUpdate lets other code re-check whether the WIP button
 * should be shown through the first instance that woke.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class MapTopController : MonoBehaviour {
	
	public UIButton officeButton;
	public UIButton decoButton;
	public UIButton mapButton;
	public UIStateToggleBtn questButton;
	public UIButton wipButton;
	/// <summary>
	/// Open/closed state used by Slide, which only flips it between closePosY and openPosY.
	/// </summary>
	bool openFlag = false;
	int closePosY = -116;
	int openPosY = -75;
	/// <summary>
	/// Holds "On" or "Off"; QuestShow and QuestButtonTap branch on these exact strings.
	/// </summary>
	string questStateName = "Off";
	
	bool officeFlag = false;
	bool mapFlag = false;
	bool decoFlag = false;
	bool wipFlag = false;
	
	GameObject mapScene;
	
	private static MapTopController instance;
	
	
	
	public virtual void Awake () {
		// Only the first instance to wake becomes the static instance; later ones leave it
		// unchanged.
		if ( (instance) ) return;
		instance = this;
		}
	
	public virtual IEnumerator Start () {
		EventDispatcher.addEventListener ( "WipeEvent", this, "WipeEvent" );
		
		string questFirstStarted = PlayerPrefs.GetString("QuestFirstStarted" + GameModels.user.UserId());
		// Used as the quest toggle's state index, read from PlayerPrefs or looked up from
		// questStateName.
		int questStateIndex = 0;
		
		// 仲間紹介が完了するまでクエストOFFに変更
		if( !TutorialController.FinishCheck("TutorialShipping") ) questFirstStarted = string.Empty;
		
		// An empty value means either a first start for this user or an unfinished tutorial, so
		// the quest state is rewritten here on every start until the tutorial is done.
		if( questFirstStarted == string.Empty ) {
			//一度でもクエストを有効にしてから開始したかをチェック
			PlayerPrefs.SetString("QuestFirstStarted" + GameModels.user.UserId(), "Started");
			
			//クエストを有効に
			if(TutorialController.FinishCheck("TutorialShipping")) {
				PlayerPrefs.SetInt("QuestPlaying" + GameModels.user.UserId(), 1);
				questStateName = "On";
			}
			//クエストを無効に
			else {
				PlayerPrefs.SetInt("QuestPlaying" + GameModels.user.UserId(), 0);
				questStateName = "Off";
			}
			//ボタンの状態
			questStateIndex = questButton.GetStateIndex(questStateName);
			questButton.SetToggleState(questStateIndex);
		}
		else {
			// The stored value is the toggle index written by QuestButtonTap; -1 is treated like
			// 0, and any nonzero value counts as "On".
			questStateIndex = PlayerPrefs.GetInt("QuestPlaying" + GameModels.user.UserId());
			if( questStateIndex == -1 ) questStateIndex = 0;
			if( questStateIndex == 0) questStateName = "Off"; else questStateName = "On";
			questButton.SetToggleState(questStateIndex);
		}
		
		QuestShow();
		
		yield return new WaitForSeconds(0.5f);
		ButtonsOn();
		}
	
	public virtual void OnDestroy () {
		EventDispatcher.removeEventListener ( "WipeEvent", this, "WipeEvent" );
		}
	
	/// <summary>
	/// On "OffComplete" the current quest visibility is broadcast again; "OnComplete" and other
	/// types do nothing.
	/// </summary>
	public virtual void WipeEvent ( string type ) {
		switch(type) {
		case "OnComplete":
			break;
		case "OffComplete":
			QuestShow();
			break;
		}
		}
	
	public virtual void QuestShow() {
		// The event goes out only while "/TempScenes/MapScene" exists, so nothing is sent when the
		// map scene is not loaded.
		mapScene = GameObject.Find("/TempScenes/MapScene");
		if(mapScene != null) {
			if(questStateName == "On") EventDispatcher.dispatchEvent<bool>("QuestShowEvent", true);
			else  EventDispatcher.dispatchEvent<bool>("QuestShowEvent", false);
		}
	}
	public virtual void CheckIcon () {
		// The WIP button slides in to x -48 when the user has at least one shipping or claimable
		// offer, and otherwise slides to x -100.
		if ( 0 < GameModels.user.Shippings().Count || 0 < GameModels.user.ClaimableOffers().Count ) {
			iTween.MoveTo(wipButton.gameObject, new Hash {
				{ "x", -48 }, { "time", 1 }, { "islocal", true } });
		}
		else {
			iTween.MoveTo(wipButton.gameObject, new Hash {
				{ "x", -100 }, { "time", 1 }, { "islocal", true } });
		}
		}
	
	/// <summary>
	/// Slides the four buttons to y -98 with delays of 0, 0.1, 0.2 and 0.3 s for a staggered entry,
	/// then clears every tap flag so the buttons respond again.
	/// </summary>
	public virtual void ButtonsOn () {
		iTween.MoveTo(officeButton.gameObject, new Hash {
			{ "y", -98 }, { "time", 0.3f }, { "delay", (float)(0) }, { "islocal", true } });
		iTween.MoveTo(decoButton.gameObject, new Hash {
			{ "y", -98 }, { "time", 0.3f }, { "delay", 0.1f }, { "islocal", true } });
		iTween.MoveTo(mapButton.gameObject, new Hash {
			{ "y", -98 }, { "time", 0.3f }, { "delay", 0.2f }, { "islocal", true } });
		iTween.MoveTo(questButton.gameObject, new Hash {
			{ "y", -98 }, { "time", 0.3f }, { "delay", 0.3f }, { "islocal", true } });
		
		CheckIcon();
		officeFlag = false;
		mapFlag = false;
		decoFlag = false;
		wipFlag = false;
		}
	
	/// <summary>
	/// Moves the buttons down to y -135 and pushes the WIP button to x -100; the tap flags are left
	/// as they are.
	/// </summary>
	public virtual void ButtonsOff () {
		iTween.MoveTo(officeButton.gameObject, new Hash {
			{ "y", -135 }, { "time", 0.3f }, { "delay", (float)(0) }, { "islocal", true } });
		iTween.MoveTo(decoButton.gameObject, new Hash {
			{ "y", -135 }, { "time", 0.3f }, { "delay", 0.1f }, { "islocal", true } });
		iTween.MoveTo(mapButton.gameObject, new Hash {
			{ "y", -135 }, { "time", 0.3f }, { "delay", 0.2f }, { "islocal", true } });
		iTween.MoveTo(questButton.gameObject, new Hash {
			{ "y", -135 }, { "time", 0.3f }, { "delay", 0.3f }, { "islocal", true } });
		iTween.MoveTo(wipButton.gameObject, new Hash {
			{ "x", -100 }, { "time", 1 }, { "islocal", true } });
		}
	
	public virtual void OfficeButtonTap () {
		if ( officeFlag ) return;
		officeFlag = true;
		SoundManager.SE("select");
		SceneController.MapToOffice();
		}
	
	public virtual void MapButtonTap () {
		if ( mapFlag ) return;
		mapFlag = true;
		SoundManager.SE("select");
		SceneController.MapToContinent();
		}
	
	public virtual void DecoButtonTap () {
		if ( decoFlag ) return;
		decoFlag = true;
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent<bool>("MapDecoStartEvent", true);
		}
	
	/// <summary>
	/// Unlike the other taps this has no guard flag, so each tap flips the state. A state other
	/// than "On"/"Off" falls through, keeps its name and still saves and broadcasts false.
	/// </summary>
	public virtual void QuestButtonTap () {
		SoundManager.SE("select");
		bool showQuest = false;
		switch(questStateName) {
			case "On":
				questStateName = "Off";
				showQuest = false;
				TutorialController.ShippingState("0a");
				break;
			case "Off":
				questStateName = "On";
				showQuest = true;
				TutorialController.ShippingState("1");
				break;
		}
		// The toggle's index for the new state name is what gets persisted, and Start reads it
		// back.
		int questStateIndex = questButton.GetStateIndex(questStateName);
		PlayerPrefs.SetInt("QuestPlaying" + GameModels.user.UserId(), questStateIndex);
		EventDispatcher.dispatchEvent<bool>("QuestShowEvent", showQuest);
		}
	
	public virtual void WIPButtonTap () {
		if ( wipFlag ) return;
		wipFlag = true;
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent<bool>("MapWIPStartEvent", true);
		}
	
	public virtual void Slide () {
		var y = (float)(0);
		if(openFlag) {
			y = (float)(closePosY);
			openFlag = false;
			}
		else {
			y = (float)(openPosY);
			openFlag = true;
			}
		}
	
	/// <summary>
	/// Does nothing when no instance has woken.
	/// </summary>
	public static void WipUpdate () {
		if ( instance == null ) return;
		instance.Wip();
		}
	
	public virtual void Wip () {
		CheckIcon();
		}
}
