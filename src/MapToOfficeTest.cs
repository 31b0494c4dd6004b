/*
 * Runs a test screen for the office that draws with immediate-mode GUI through a swappable state
 * object. Start plays the office music, asks the partner model to remove any partner map, and
 * installs the menu state. Every OnGUI call passes drawing to whichever state is current. States
 * change screens by assigning a new state to the controller's shared field, and the next GUI pass
 * draws it. The menu leads to the partner list, which fetches partners asynchronously; picking a
 * partner builds that partner's map and leaves the office.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapToOfficeTest : MonoBehaviour {
	public interface IState{
		void Draw();
	}
	/// <summary>
	/// Assigned in Start and replaced by the states' button handlers; OnGUI calls it with no null
	/// check.
	/// </summary>
	public MapToOfficeTest.IState state;
	public MapToOfficeTest() : base() { }
	public virtual void Start() {
		SoundManager.BGM("office");
		GameModels.partner.DestroyPartnerMap();
		state = new MapToOfficeTest.MenuState(this);
	}
	public virtual void OnGUI() {
		state.Draw();
	}
	public virtual void Main() { }
	[System.Serializable]
	public class BaseState : MapToOfficeTest.IState {
		protected MapToOfficeTest c;
		protected Rect backBtnRect;
		public BaseState(MapToOfficeTest controller) {
			// The back button fills the top-left 100x80 area, and the layout areas below start at
			// y 80 so they sit beneath it.
			backBtnRect = new Rect(0, 0, 100, 80);
			c = controller;
		}
		public virtual void Draw() {}
		protected virtual void DrawBackButton() {
			if (GUI.Button(backBtnRect, "back")) {
				SoundManager.SE("select");
				// Assigning a fresh menu state to the controller returns to the menu; the current
				// state object is simply dropped.
				c.state = new MapToOfficeTest.MenuState(c);
			}            
			
		}
	}
	[System.Serializable]
	public class MenuState : MapToOfficeTest.BaseState  {
		public MenuState(MapToOfficeTest controller) : base(controller) {}
		public override void Draw() {
			DrawExitButton();
		}
		protected virtual void DrawExitButton() {
			// This uses the same rectangle as the back button, so on the menu that top-left slot
			// exits instead of going back.
			if (GUI.Button(backBtnRect, "Exit")) {
				SoundManager.SE("select");
				// Removes the office test root object, then loads the map scene additively on top
				// of whatever else is still loaded.
				Object.Destroy(GameObject.Find("/OfficeSceneTest"));
				Application.LoadLevelAdditive("MapScene");
			}
			GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
			if (GUILayout.Button("open store test", GUILayout.MinHeight(80))){
				OpenStore();
			}
			if (GUILayout.Button("PARTNERS", GUILayout.MinHeight(80))) {
				SoundManager.SE("select");
				c.state = new MapToOfficeTest.PartnerState(c);
			}
			if (GUILayout.Button("LOGOUT", GUILayout.MinHeight(80))) {
				SoundManager.SE("select");
				GameModels.auth.Logout();
			}
			GUILayout.EndArea();
		}
		/// <summary>
		/// Picks a store address by runtime platform, with one branch for Android, one for the
		/// iPhone player and a fallback for every other platform, then passes it to
		/// Application.OpenURL.
		/// </summary>
		private void OpenStore(){
			var url = "";
			if(Application.platform == RuntimePlatform.Android){
				url = "market://search?q=pname:com.beltelio.android.gogocargo";
			}else if(Application.platform == RuntimePlatform.IPhonePlayer){
				url = "http://phobos.apple.com/WebObjects/MZSearch.woa/wa/search?entity=software&media=software&submit=seeAllLockups&term=gogocargo";
			}else{
				url = "itms://itunes.com/apps/gogocargo";
			}
			Application.OpenURL(url);
		}
	}
	[System.Serializable]
	public class PartnerState : MapToOfficeTest.BaseState {
		public int partnersCount;
		public List<PartnerModel.Partner> partners;
		public PartnerState(MapToOfficeTest controller) : base(controller) {
			// The list request starts as soon as the state is built, and its result arrives later
			// through OnGetList.
			GameModels.partner.CallList(100, 1, new CallableAction<int, List<PartnerModel.Partner>>(OnGetList));
		}
		public virtual void OnGetList(int count, List<PartnerModel.Partner> partners) {
			partnersCount = count;
			this.partners = partners;
		}
		public override void Draw() {
			DrawBackButton();
			GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
			// partners stays null until OnGetList runs, so the loading label shows until then; an
			// empty returned list draws nothing under the back button.
			if (partners != null) {
				for (var i = 0; i < partners.Count; i++) {
					DrawPartnerButton(partners[i]);
				}
			} else {
				GUILayout.Label("now loading ...");
			}
			GUILayout.EndArea();
		}
		private void DrawPartnerButton(PartnerModel.Partner partner) {
			if (GUILayout.Button(partner.ToString(), GUILayout.MinHeight(80))) {
				SoundManager.SE("select");
				// This callback runs only when MakePartnerMap calls it back: it removes the office
				// test root and then switches to the map.
				GameModels.partner.MakePartnerMap(partner, new CallableAction(delegate(){
					Object.Destroy(GameObject.Find("/OfficeSceneTest"));
					SceneController.OfficeToMap();
				}));
			}
		}
	}
}
