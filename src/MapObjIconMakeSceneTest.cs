/*
 * Builds a test scene from the inspector-assigned factory and prefabs: Start runs four builders
 * that place area buttons, map icons, quest panels and a deco panel at fixed positions. The scene
 * registers itself as the deco panel's delegate and logs its decide and stash taps.
 * TestQuestPanels keeps the hub spot panel, and OnGUI's button reuses it to toggle that panel's
 * balloon animation.
 */
using UnityEngine;

public class MapObjIconMakeSceneTest : MonoBehaviour, IDecoNewPanelDelegate {
	
	public MapObjIconFactory factory;
	public MapQuestDetailPanel questDetailPanelPrefab;
	public MapQuestHubSpotPanel questHubSoptPanelPrefab;
	public MapQuestSelectedPanel questSummaryPanelPrefab;
	
	public DecoNewPanel decoNewPanelPrefab;
	private MapQuestHubSpotPanel hubSpotPanel;
	/// <summary>
	/// Starts true to match the BallonAnimation(true) call in TestQuestPanels, so the first press
	/// turns the balloon off.
	/// </summary>
	private bool isAnim = true;
	/// <summary>
	/// Builds every test object at scene start, in this order.
	/// </summary>
	public virtual void Start(){
		
		TestMoveAreaButton();
		TestIconFactory();
		TestQuestPanels();
		TestDecoPanels();
	}
	
	public virtual void TestMoveAreaButton() {
		// Each factory call makes a new button; the variable is reused only to place it, so no
		// button stays referenced here.
		GameObject button = null;
		//--赤（飛べる）
		button = factory.MakeMoveAreaButton(MapObjIconFactory.DirectionType.NORTH_EAST);
		button.transform.position = new Vector3(0, 300, 0);
		button = factory.MakeMoveAreaButton(MapObjIconFactory.DirectionType.NORTH_WEST);
		button.transform.position = new Vector3(50, 300, 0);
		button = factory.MakeMoveAreaButton(MapObjIconFactory.DirectionType.SOUTH_EAST);
		button.transform.position = new Vector3(100, 300, 0);
		button = factory.MakeMoveAreaButton(MapObjIconFactory.DirectionType.SOUTH_WEST);
		button.transform.position = new Vector3(150, 300, 0);
		//--緑──（解放不可能）
		button = factory.MakeLockAreaButton(MapObjIconFactory.DirectionType.NORTH_EAST);
		button.transform.position = new Vector3(0, 350, 0);
		button = factory.MakeLockAreaButton(MapObjIconFactory.DirectionType.NORTH_WEST);
		button.transform.position = new Vector3(50, 350, 0);
		button = factory.MakeLockAreaButton(MapObjIconFactory.DirectionType.SOUTH_EAST);
		button.transform.position = new Vector3(100, 350, 0);
		button = factory.MakeLockAreaButton(MapObjIconFactory.DirectionType.SOUTH_WEST);
		button.transform.position = new Vector3(150, 350, 0);
	}
	
	public virtual void TestDecoPanels() {
		
		// Spawned at y 100, between the quest panels at y -100 and the area buttons at y 300.
		var newPanel = Instantiate(decoNewPanelPrefab, new Vector3(0,100,0), Quaternion.identity) as DecoNewPanel;
		// This scene is the panel's delegate so its button taps are logged here.
		newPanel.AddDelegate(this);
	}
	/// <summary>
	/// Decide and stash taps only write the panel to the log.
	/// </summary>
	public virtual void OnClickedDecoNewPanelDeside(DecoNewPanel panel) {
		Debug.Log("deside!!!"+panel);
	}
	public virtual void OnClickedDecoNewPanelStash(DecoNewPanel panel) {
		Debug.Log("cancel!!!"+panel);
	}
	/// <summary>
	/// Delete taps are accepted but do nothing.
	/// </summary>
	public virtual void OnClickedDecoNewPanelDelete(DecoNewPanel panel) {
	}
	
	/// <summary>
	/// Places each icon 20 units right of the one before, from x 0 to 160, with its own y and z
	/// unchanged.
	/// </summary>
	public virtual void TestIconFactory() {
		//--
		var obj = factory.getIcon(MapObjIconFactory.IconType.ARRIVED);
		var x = 0;
		// Transform.position returns a Vector3 copy, so x is set on the copy and the whole vector
		// is assigned back; changing pos.x alone would not move the icon.
		var pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
		
		//--
		obj = factory.getIcon(MapObjIconFactory.IconType.CARRING);
		x = 20;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
		
		//--
		obj = factory.getIcon(MapObjIconFactory.IconType.PARKING);
		x = 40;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
		
		//--
		obj = factory.getIcon(MapObjIconFactory.IconType.SHORTCUT);
		x = 60;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
		
		//--
		obj = factory.getIcon(MapObjIconFactory.IconType.RELAY_CARRYING);
		x = 80;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
		
		// Counted icons cover small to three-digit values, such as 2, 10, 90 and 999.
		obj = factory.getIconWithNum(MapObjIconFactory.IconType.PARKING, 10);
		x = 100;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;

		obj = factory.getIconWithNum(MapObjIconFactory.IconType.CARRING, 999);
		x = 120;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
		
		obj = factory.getIconWithNum(MapObjIconFactory.IconType.ARRIVED, 2);
		x = 140;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
		
		obj = factory.getIconWithNum(MapObjIconFactory.IconType.CHEER, 90);
		x = 160;
		pos = obj.transform.position;
		pos.x = x;
		obj.transform.position = pos;
	}
	
	public virtual void TestQuestPanels() {
		//--
		var quset = Instantiate(questDetailPanelPrefab, new Vector3(0,-100,0), Quaternion.identity) as MapQuestDetailPanel;
		// A detail panel with six zero items and alternating true and false flags.
		quset.SetItem(9999, new int[6], new bool[]{true,false,true,false,true,false}, true);
		
		var hub = Instantiate(questHubSoptPanelPrefab, new Vector3(100, -100, 0), Quaternion.identity) as MapQuestHubSpotPanel;
		// The hub panel gets three zero items.
		hub.SetItems(new int[]{0,0,0});
		hub.BallonAnimation(true);
		// Kept so the anim button can switch the balloon later.
		hubSpotPanel = hub;
		
		var summary = Instantiate(questSummaryPanelPrefab, new Vector3(200, -100, 0), Quaternion.identity) as MapQuestSelectedPanel;
		// The summary panel shows a fixed label string.
		summary.SetLabel("1204");
		
	}
	
	public virtual void OnGUI() {
		if (GUI.Button(new Rect(0, 0, 50, 50), "anim")) {
			// Each press flips the hub balloon animation on or off.
			isAnim = !isAnim;
			// hubSpotPanel is set by TestQuestPanels during Start, which Unity runs before this
			// object's first OnGUI.
			hubSpotPanel.BallonAnimation(isAnim);
		}
	}
}
