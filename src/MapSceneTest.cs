/*
 * Provides a test GUI for the map scene. On enable it adds eight hidden panel components to its
 * own GameObject and makes itself the delegate of each. OnGUI draws the home and menu screens. A
 * button switches currentScene and usually enables the matching panel, which then draws itself.
 * Panels call OnBackScene to hide themselves and return home, or OnChangeScene to switch mode and
 * show themselves. OnDestroy formats and destroys every panel that exists.
 */
using System;
using System.Security;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class MapSceneTest:MonoBehaviour, TestGUIDrawer.IGUIDrawerDelegate {
	/// <summary>
	/// If questGUI is already assigned, OnEnable adds no panels, so these eight fields keep their
	/// current values.
	/// </summary>
	public TestQuest questGUI;
	public TestRequest requestGUI;
	public TestDecoration decorationGUI;
	public TestCarryingPanel carringPanelGUI;
	public TestParkingPanel parkingPanelGUI;
	public TestDebug debugPanelGUI;
	public TestNewsPanel newsPanelGUI;
	public TestSpotPanel spotPanalGUI;
	
	
	/// <summary>
	/// NONE is also used by TestCarryingPanel when it takes over the screen.
	/// </summary>
	public enum TestGUISceneMode
	{
		// none
		NONE = 0,
		DEFALUT,
		MENU,
		QUEST,
		DEBUG,
		REQUEST,
		DECO,
		NEWS,
		SPOT_DETAIL,
	}
	/// <summary>
	/// The constructor sets DEFALUT, but as a public serialized field it can be overwritten by the
	/// inspector value after construction.
	/// </summary>
	public TestGUISceneMode currentScene;
	
	private Rect backBtnRect;
	
	public MapSceneTest()
	{
		currentScene = TestGUISceneMode.DEFALUT;
		// A 100 by 80 box in the top-left corner, shared by the MENU and back buttons so both
		// appear in the same place.
		backBtnRect = new Rect(0, 0, 100, 80);
	}
	
	public virtual void OnGUI ()
	{
		// Only DEFALUT, MENU and REQUEST draw here; the other modes leave the screen to whichever
		// panel is enabled.
		if( currentScene == TestGUISceneMode.DEFALUT )
		{
			drawDefault();
		}
		else if( currentScene == TestGUISceneMode.MENU )
		{
			drawMenu();
		}
		else if( currentScene == TestGUISceneMode.REQUEST )
		{
			drawRequest();
		}
	}
	/// <summary>
	/// Flipped by the quest button and sent out with QuestShowEvent.
	/// </summary>
	private bool _isShowQuest = false;
	
	public virtual void drawDefault ()
	{
		if( GUI.Button(backBtnRect, "MENU") )
		{
			SoundManager.SE("select");
			currentScene = TestGUISceneMode.MENU;
		}
		
		if( GUI.Button(new Rect(0, 80, 100, 80), "NEWS") )
		{
			SoundManager.SE("select");
			currentScene = TestGUISceneMode.NEWS;
			
			newsPanelGUI.enabled = true;
		}
		
		if( GUI.Button(new Rect(0, Screen.height - 80, 100, 80), "OFFICE") )
		{
			// An additive load keeps the current scene's objects, so the map scene object is
			// destroyed by path first.
			GameObject.Destroy( GameObject.Find("/TempScenes/MapScene") );
			Application.LoadLevelAdditive("OfficeTestScene");
		}
		if( GUI.Button(new Rect(150, Screen.height - 80, 100, 80), "MAP") )
		{
			SceneController.MapToContinent();
		}
		
		// The label shows the value a click will set: while _isShowQuest is false it reads "SHOW
		// Quest:True".
		if( GUI.Button(new Rect(Screen.width - 150, Screen.height - 80, 150, 80), "SHOW Quest:" + !_isShowQuest) )
		{
			_isShowQuest = !_isShowQuest;
			EventDispatcher.dispatchEvent("QuestShowEvent", _isShowQuest);
		}
	}
	
	
	
	public virtual void drawMenu ()
	{
		if( GUI.Button(backBtnRect, "back") )
		{
			SoundManager.SE("select");
			currentScene = TestGUISceneMode.DEFALUT;
		}
		
		GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
		
		// Each menu button sets the mode first and then enables the matching panel so it starts
		// drawing.
		if( GUILayout.Button("REQUEST", GUILayout.MinHeight(80)) )
		{
			SoundManager.SE("select");
			currentScene = TestGUISceneMode.REQUEST;
			requestGUI.enabled = true;
		}
		if( GUILayout.Button("DECO", GUILayout.MinHeight(80)) )
		{
			SoundManager.SE("select");
			currentScene = TestGUISceneMode.DECO;
			decorationGUI.enabled = true;
		}
		if( GUILayout.Button("DEBUG", GUILayout.MinHeight(80)) )
		{
			SoundManager.SE("select");
			currentScene = TestGUISceneMode.DEBUG;
			debugPanelGUI.enabled = true;
		}
		
		GUILayout.EndArea();
	}	
	
	// ------------------------------------+
	// about work
	// ------------------------------------+
	public virtual void drawWork ()
	{
	}
	
	// ------------------------------------+
	// about Request
	// ------------------------------------+
	public virtual void drawRequest ()
	{
		
	}
	
	public virtual void OnEnable()
	{
		// Enabling this component again keeps the panels already added.
		if( questGUI ) return;
		// Every panel is added disabled so it draws nothing until selected, and gets this object
		// as its delegate for the back and change calls.
		questGUI = (TestQuest)gameObject.AddComponent(typeof(TestQuest));
		questGUI.enabled = false;
		questGUI.@delegate = this;
		requestGUI = (TestRequest)gameObject.AddComponent(typeof(TestRequest));
		requestGUI.enabled = false;
		requestGUI.@delegate = this;
		decorationGUI = (TestDecoration)gameObject.AddComponent(typeof(TestDecoration));
		decorationGUI.enabled = false;
		decorationGUI.@delegate = this;
		carringPanelGUI = (TestCarryingPanel)gameObject.AddComponent(typeof(TestCarryingPanel));
		carringPanelGUI.enabled = false;
		carringPanelGUI.@delegate = this;
		parkingPanelGUI = (TestParkingPanel)gameObject.AddComponent(typeof(TestParkingPanel));
		parkingPanelGUI.enabled = false;
		parkingPanelGUI.@delegate = this;
		debugPanelGUI = gameObject.AddComponent<TestDebug>();
		debugPanelGUI.enabled = false;
		debugPanelGUI.@delegate = this;
		newsPanelGUI = gameObject.AddComponent<TestNewsPanel>();
		newsPanelGUI.enabled = false;
		newsPanelGUI.@delegate = this;
		spotPanalGUI = gameObject.AddComponent<TestSpotPanel>();
		spotPanalGUI.enabled = false;
		spotPanalGUI.@delegate = this;
		
		Debug.LogWarning("MapSceneTest OnEnable");
	}
	
	public virtual void OnDestroy ()
	{
		// Each call is skipped when that panel field is null or its component has already been
		// destroyed.
		FormatTestGUIDrawer(questGUI);
		FormatTestGUIDrawer(requestGUI);
		FormatTestGUIDrawer(decorationGUI);
		FormatTestGUIDrawer(carringPanelGUI);
		FormatTestGUIDrawer(parkingPanelGUI);
		FormatTestGUIDrawer(debugPanelGUI);
		FormatTestGUIDrawer(newsPanelGUI);
		FormatTestGUIDrawer(spotPanalGUI);
	}
	
	private void FormatTestGUIDrawer(TestGUIDrawer drawer)
	{
		if( !drawer )
		{
			return;
		}
		// Format runs before Destroy; Unity removes the component only at the end of the frame.
		drawer.Format();
		GameObject.Destroy(drawer);
	}
	
	
	public virtual void OnBackScene(TestGUIDrawer mono)
	{
		// The panel is hidden first, then the home screen is drawn again from the next OnGUI call.
		mono.enabled = false;
		currentScene = TestGUISceneMode.DEFALUT;
	}
	
	public virtual void OnChangeScene(TestGUIDrawer mono, TestGUISceneMode mode)
	{
		currentScene = mode;
		mono.enabled = true;
	}
	
	public virtual void Main (){}
}
