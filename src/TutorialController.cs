/*
 * Drives the tutorial panels through one scene-wide instance that is reached by static methods.
 * Each tutorial's progress is kept in PlayerPrefs under its name plus the user id, and "Finish"
 * marks it done. Shipping steps show only while "TutorialShipping" is unfinished. Continue steps
 * need it finished and tutorialContinue set, and deco steps also need tutorialResult. Each step
 * string picks an image under Images/Tutorials and the panel "TutorialPanel_" plus that string.
 * The "update" event of type "arrive" starts step 10, and placing a decoration starts step 16 and
 * raises the map shield, which step 17 lowers again.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class TutorialController : MonoBehaviour
{
	public UIPanelManager	panels;
	public PackedSprite		onceImage;
	public PackedSprite		startChara;
	public PackedSprite		finishChara;
	public Transform		common;
	public Transform		arrow;
	public Transform		imageBox;
	/// <summary>
	/// This flag is static, so it can be set before any instance exists. It lets FinishCheck treat
	/// "TutorialShipping" as done.
	/// </summary>
	public static bool		quest1Clear;

	bool					tutorialContinue	= false;	// 「クエストのやり方」チュートリアル開始可能フラグ
	bool					tutorialResult		= false;	// 「受け取り報告のやり方」チュートリアル開始可能フラグ
	string					beforeState			= string.Empty;
	string					currentState		= string.Empty;
	GameObject				tutorialImage		= null;
	
	/// <summary>
	/// TotalFinishCheck walks these names in this order.
	/// </summary>
	public static string[] tutorials = {
		"TutorialShipping",			// 「クエストのやり方」 強制順序有
		"TutorialHelpTicket",		// 「救難信号のやり方」 任意順序有
		"TutorialCity",				// 「都市造成のやり方」 任意順序有
		"TutorialPartnerMap"		// 「デイリーミッションのやり方」	任意順序無
	};
	
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one used. Static entry points quietly do
	/// nothing while it is null.
	/// </summary>
	private static TutorialController		instance;

	public virtual void Awake()
	{
		instance = this;
	}
	
	public virtual void Start()
	{
		EventDispatcher.addEventListener("update",this,"UpdateEvent");
		EventDispatcher.addEventListener("NewDecoPutEvent",this,"NewDecoPutEvent");
		// Hides the shared tutorial visuals before the first step decides whether to show them.
		common.gameObject.SetActiveRecursively(false);
		// Starts step "0" only for a user whose "TutorialShipping" is not finished.
		ShippingState("0");
	}
	
	public virtual void OnDestroy()
	{
		EventDispatcher.removeEventListener("update",this,"UpdateEvent");
		EventDispatcher.removeEventListener("NewDecoPutEvent",this,"NewDecoPutEvent");
	}

	public virtual void UpdateEvent( Hashtable hash )
	{
		// object.Equals is used because a missing "type" key gives null, and null simply compares
		// unequal.
		if( object.Equals(hash["type"], "arrive") )	// ミッションの再攻撃(艦の帰投)により
		{
			// The listener is removed before the gate check, so only the first "arrive" event is
			// ever considered.
			EventDispatcher.removeEventListener("update",this,"UpdateEvent");
			ShippingContinueState("10");
		}
	}

	public virtual void NewDecoPutEvent( bool flag )
	{
		// This is the same gate as DecoState. Until it passes, placements are ignored and the
		// listener stays attached.
		if( FinishCheck("TutorialShipping") && GetContinue() && GetResult() )
		{
			EventDispatcher.removeEventListener("NewDecoPutEvent",this,"NewDecoPutEvent");
			EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", true);
			DecoState("16");
		}
	}
	
	public static bool TotalFinishCheck()
	{
		// Stops at the first unfinished name. FinishCheck writes "Started" for that name, so this
		// check also changes saved state.
		bool allFinished = true;
		foreach( string tutorial in tutorials )
		{
			if( ! FinishCheck(tutorial) ) {
				allFinished = false;
				break;
			}
		}
		return allFinished;
	}
	
	/// <summary>
	/// 選択できたチュートリアルかをチェックします
	/// </summary>
	public static bool FinishCheck( string tutorial )
	{
		// A missing key reads as the empty string, which counts as unfinished.
		string state = PlayerPrefs.GetString(tutorial + GameModels.user.UserId());
		
		if( tutorial == "TutorialShipping" ) {
			// State "" with quest1Clear false writes "Started" and returns false. State "" with
			// quest1Clear true returns true without writing.
			if( state != "Finish" && !quest1Clear ) {
				// 未実行またはStartedのはずがクエスト1をクリアしている場合は
				// デフォルトのチュートリアル状態を「終了」にする
				// 「七隻以上保有」の実績で勝手にクエストを変更する可能性があり、
				// チュートリアルに入る可能性があるため
				PlayerPrefs.SetString(tutorial + GameModels.user.UserId(), "Started");
				return false;
			} else {
				return true;
			}
		} else {
			if( state != "Finish" ) {
				// Any state other than "Finish", including "Started" or empty, is rewritten as
				// "Started" and counts as unfinished.
				PlayerPrefs.SetString(tutorial + GameModels.user.UserId(), "Started");
				return false;
			} else {
				return true;
			}
		}
	}
	
	/// <summary>
	/// チュートリアルが終了した時に呼ばれます
	/// </summary>
	public static void Finish(string tutorial)
	{
		// The key includes the current user id, so this marks the tutorial done only for the user
		// signed in at call time.
		PlayerPrefs.SetString(tutorial + GameModels.user.UserId(),"Finish");
	}

// 以下コード

	public static void ShippingState(string i)
	{
		if( instance == null ) return;
		
		// Shipping steps belong to a first-run user and stop appearing once the shipping tutorial
		// counts as finished.
		if( ! FinishCheck("TutorialShipping") )
			instance.GoToTurorial(i);
	}
	
	public static void ShippingContinueState(string i)
	{
		if( instance == null ) return;
		
		// Continue steps need the shipping tutorial done and SetContinue(true) on the live
		// instance.
		if( FinishCheck("TutorialShipping") && GetContinue() )
			instance.GoToTurorial(i);
	}
	
	public static void DecoState(string i)
	{
		if( instance == null ) return;

		// Deco steps need both flags; a new instance starts with both false.
		if( FinishCheck("TutorialShipping") && GetContinue() && GetResult() )
			instance.GoToTurorial(i);
	}

	public static void EmptyState()
	{
		if( instance == null ) return;
		
		instance.GoToEmpty();
	}
	
	public virtual void GoToTurorial(string i)
	{
		// currentState is what OkButtonTap later passes to Finish.
		beforeState = currentState;
		currentState = i;
		// The shared visuals are hidden and old images destroyed first, so at most one step image
		// is shown at a time.
		common.gameObject.SetActiveRecursively(false);
		
		foreach( Transform t in imageBox.transform )
		{
			Destroy(t.gameObject);
		}

		// A step with no branch here, such as "9" or "0a", spawns no image and leaves the visuals
		// hidden but still brings in its panel.
		if( i == "0" ) {
			common.gameObject.SetActiveRecursively(true);
			startChara.PlayAnim("Secretary");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "1" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_1", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "2" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_2", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "3" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_3", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "4" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_4", new Vector3(0, 0, 0), imageBox.transform, "GUI");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "5" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_5", new Vector3(0, 0, 0), imageBox.transform, "GUI");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "6" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_6", new Vector3(0, 0, 0), imageBox.transform, "GUI");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "7" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_7", new Vector3(0, 0, 0), imageBox.transform, "GUI");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "8" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_8", new Vector3(0, 0, 0), imageBox.transform, "GUI");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "10" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_10", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "11" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_11", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "12" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_12", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "13" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_13", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "14" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_14", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "15" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_15", new Vector3(0, 0, 0), imageBox.transform, "GUI");			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "16" ) {
			common.gameObject.SetActiveRecursively(true);
			tutorialImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Tutorials/tutorial_16", new Vector3(0, 0, 0), imageBox.transform, "GUI");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		} else if( i == "17" ) {
			// Lowers the map shield that NewDecoPutEvent raised before step 16.
			EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", false);
			common.gameObject.SetActiveRecursively(true);
			finishChara.PlayAnim("Secretary");
			AnimeUtil.PlayLoop(arrow.gameObject,"ArrowAnime");
		}

		// An empty step closes the tutorial panels instead of bringing one in.
		if( i != string.Empty )
			panels.BringIn("TutorialPanel_" + i);
		else
			panels.Dismiss();
	}
	
	public virtual void GoToEmpty()
	{
		// Hides the visuals without touching currentState, so the last step is still reported
		// afterwards.
		common.gameObject.SetActiveRecursively(false);
		
		foreach( Transform t in imageBox.transform )
		{
			Destroy(t.gameObject);
		}
		
		panels.Dismiss();
	}
	
	public static void OnceState(string i)
	{
		if( instance == null ) return;
		
		// The argument is both the PlayerPrefs tutorial name and the animation played on
		// onceImage.
		if( ! FinishCheck(i) )
			instance.GoToOnce(i);
	}

	public virtual void GoToOnce(string i)
	{
		beforeState = currentState;
		// Because currentState becomes the tutorial name, OkButtonTap can pass it straight to
		// Finish to mark a once tutorial done.
		currentState = i;
		
		if( i != string.Empty ) {
			onceImage.PlayAnim(i);
			panels.BringIn("TutorialPanel_Once");
		}else
			panels.Dismiss();
	}

	public static string GetCurrentState()
	{
		// Returns null when no instance exists.
		return ( instance != null ) ? instance.currentState : null;
	}

	public static void SetQuest1Clear( bool flag )
	{
		quest1Clear = flag;
	}

	public static void SetContinue(bool flag)
	{
		if( instance == null ) return;
		
		// This flag lives on the instance and is lost when a new instance replaces it.
		instance.tutorialContinue = flag;
	}
	
	public static bool GetContinue()
	{
		return ( instance != null ) ? instance.tutorialContinue : false;
	}
	
	public static void SetResult(bool flag)
	{
		if( instance == null ) return;
		
		instance.tutorialResult = flag;
	}
	
	public static bool GetResult()
	{
		return ( instance != null ) ? instance.tutorialResult : false;
	}
	
	public virtual void ButtonTap0()
	{
		SoundManager.SE("select");
		// "0a" has no image branch, so only "TutorialPanel_0a" is brought in.
		ShippingState("0a");
	}

	public virtual void ButtonTap1()
	{
		SoundManager.SE("select");
		ShippingState("1a");
		// The camera moves even when the shipping gate blocks the step.
		ZoomableCamera.GetInstance().Move( AreaDataModel.TUTORIAL_CAMERA_POSITION );
	}

	public virtual void ButtonTap2()
	{
		SoundManager.SE("select");
		ShippingState("2a");
	}

	public virtual void ButtonTap3()
	{
		SoundManager.SE("select");
		ShippingState("3a");
	}

	public virtual void ButtonTap4()
	{
		SoundManager.SE("select");
		ShippingState("4a");
	}
	
	public virtual void ButtonTap5()
	{
		SoundManager.SE("select");
		ShippingState("5a");
	}
	
	public virtual void ButtonTap6()
	{
		SoundManager.SE("select");
		// Taps 6 to 11 go through the continue gate.
		ShippingContinueState("6a");
	}
	
	public virtual void ButtonTap7()
	{
		SoundManager.SE("select");
		ShippingContinueState("7a");
	}
	
	public virtual void ButtonTap8()
	{
		SoundManager.SE("select");
		ShippingContinueState("8a");
	}
	
	public virtual void ButtonTap9()
	{
		SoundManager.SE("select");
		ShippingContinueState("9a");
	}
	
	public virtual void ButtonTap10()
	{
		SoundManager.SE("select");
		ShippingContinueState("10a");
	}
		
	public virtual void ButtonTap11()
	{
		SoundManager.SE("select");
		ShippingContinueState("11a");
	}

	public virtual void ButtonTap12()
	{
		SoundManager.SE("select");
		// Taps 12 to 16 go through the deco gate.
		DecoState("12a");
	}

	public virtual void ButtonTap13()
	{
		SoundManager.SE("select");
		DecoState("13a");
	}

	public virtual void ButtonTap14()
	{
		SoundManager.SE("select");
		DecoState("14a");
	}

	public virtual void ButtonTap15()
	{
		SoundManager.SE("select");
		DecoState("15a");
	}

	public virtual void ButtonTap16()
	{
		SoundManager.SE("select");
		DecoState("16a");
	}

	public virtual void ButtonTap17()
	{
		SoundManager.SE("select");
		// Clearing continue afterwards makes later continue and deco steps fail their gates, and
		// control returns to the map.
		EmptyState();
		SetContinue(false);
		MapController.Instance().MakeUserMoving();
	}

	public virtual void OkButtonTap()
	{
		SoundManager.SE("select");
		// Finish is called before EmptyState and receives whatever currentState holds at that
		// moment.
		Finish(GetCurrentState());
		EmptyState();
	}
}
