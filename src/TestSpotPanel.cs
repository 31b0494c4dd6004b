/*
 * A test panel for one map spot. Awake subscribes to MapSpotDetailEvent, whose handler resets the
 * test GUI scene mode and stores the spot to show. OnGUI draws a back button, the spot's name and
 * string form, and an unlock button for closed spots or a level-up button for opened cities.
 * Either request dispatches MapSpotUpgradeEvent with the spot id when its callback runs. Format
 * removes the listener after the base formatting.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TestSpotPanel : TestGUIDrawer {
	public Rect backButtonRect;
	public SpotModel.Spot spot;

	public TestSpotPanel() : base() {
		backButtonRect =  new Rect(0, 0, 100, 80);
	}
	public virtual void OnGUI() {
		if (GUI.Button(backButtonRect, "BACK")) {
			BackSceneDelegate();
		}
		GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
		GUILayout.Box("name:" + spot.name);
		GUILayout.TextField(spot.ToString(), GUILayout.MinHeight(100));
		if(spot.is_opened)
		{
			LevelUpDraw();
		}
		else
		{
			UnlockDraw();
		}
		GUILayout.EndArea();
	}
	
	private void UnlockDraw(){
		if (GUILayout.Button("UNLOCK", GUILayout.MinHeight(100))) {
			// The unlock request uses the cash open type.
			GameModels.spot.CallOpen(spot.id, SpotModel.CallOpenType.CASH, new HashtableCallable(delegate(Hashtable data){
				EventDispatcher.dispatchEvent("MapSpotUpgradeEvent", spot.id);
			}));
		}
		
	}
	
	private void LevelUpDraw(){
		// Opened spots that are not cities draw no action button.
		if(spot.type != SpotModel.Type.CITY) return;
		if (GUILayout.Button("LEVEL_UP", GUILayout.MinHeight(100))) {
			GameModels.spot.CallUpgradeByCash(spot.id, new HashtableCallable(delegate(Hashtable data){
				EventDispatcher.dispatchEvent("MapSpotUpgradeEvent", spot.id);
			}));
		}
		
	}
	
	public virtual void Awake() {
		EventDispatcher.addEventListener("MapSpotDetailEvent", this, "onMapSpotDetailEvent");
	}
	public virtual void OnDestory() {}
	public virtual void OnEnable() {}
	public virtual void OnDisable() {
		if(gameObject.active){
			print("Disabled");
		}else{
			print("Destroyed or set inactive");
		}
	}
	public override void Format() {
		base.Format();
		EventDispatcher.removeEventListener("MapSpotDetailEvent", this, "onMapSpotDetailEvent");
	}
	public virtual void onMapSpotDetailEvent(SpotModel.Spot spot) {
		// The scene mode is reset before the new spot is stored for the next OnGUI pass.
		ChangeSceneDelegate(MapSceneTest.TestGUISceneMode.NONE);
		this.spot = spot;
	}
	public override void Main() { }
}
