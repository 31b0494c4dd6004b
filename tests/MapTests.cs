// Jobs MAP-1 … MAP-11 and the scene moves from the map; the map GUI router (MapGUIController).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scenes;

/// <summary>
/// Most tests open a Keep, which boots the host and puts back what the test changed; the top-menu
/// test restores by hand in its finally, and map scenes are built by BuildMapScene.
/// </summary>
public class MapTests
{
	// The map move with MapScene as it loads.
	internal static MapController MapScene()
	{
		ToMap(BuildMapScene);
		// The controller BuildMapScene added; its parent is the MapScene root, which Leave
		// destroys.
		return MapController.Instance();
	}

	// What MapScene holds: the controller with its parts, the map with its layers, a zoomable camera.
	internal static void BuildMapScene()
	{
		// A decoration's art: a sprite with the decoration component (unless a test already serves one).
		foreach (var id in new[] { 1, 2, 101 }) {
			// A decoration art already registered for the id is reused when it has the decoration
			// component; otherwise a blank prefab is made and registered under the same path.
			var art = Resources.Load(DecorationModel.GetPrefabPath(id)) as GameObject;
			if (art != null && art.GetComponent<MapDecorationComponent>() != null) continue;
			var prefab = Resources.CreatePrefab("Deco" + id);
			prefab.AddComponent<SpriteManager>();
			// Id 1 takes one cell; ids 2 and 101 take two by two.
			prefab.AddComponent<MapDecorationComponent>().mapSize = new Vector2(id == 1 ? 1 : 2, id == 1 ? 1 : 2);
			var sprite = new GameObject("Sprite");
			sprite.transform.parent = prefab.transform;
			sprite.AddComponent<PackedSprite>();
			Resources.Register(DecorationModel.GetPrefabPath(id), prefab);
		}
		var scene = new GameObject("MapScene");
		var map = new GameObject("Map");
		map.transform.parent = scene.transform;
		foreach (var layer in new[] { "Maps", "Spots", "Decorations", "Vehicles", "Users", "Info", "Route" })
			new GameObject(layer).transform.parent = map.transform;
		var camera = new GameObject("MapCamera");
		camera.transform.parent = scene.transform;
		camera.AddComponent<Camera>();
		camera.AddComponent<ZoomableCamera>();
		var c = new GameObject("MapController");
		c.transform.parent = scene.transform;
		// The icon factory sits on the MapController object next to the map parts added below.
		var icons = c.AddComponent<MapObjIconFactory>();
		// The icon factory's prefabs, set in the inspector: blank art.
		foreach (var f in typeof(MapObjIconFactory).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			f.SetValue(icons, Resources.CreatePrefab(f.Name));
		// After the reflection loop each public GameObject field holds a blank prefab; these lines
		// add the parts the tests need on some of them.
		icons.map_count_number_prefab.AddComponent<SpriteText>();
		var label = new GameObject("Time");
		label.transform.parent = icons.arriveTimeBalloon.transform;
		// The balloon's time text is a child named Time.
		icons.arriveTimeBalloon.AddComponent<ArriveTimeBalloon>().timeLabel = label.AddComponent<SpriteText>();
		// A walking user's balloon: its sprite and the name text.
		Part<PackedSprite>(icons.userImageBalloon.transform, "Balloon");
		Part<SpriteText>(icons.userImageBalloon.transform, "Name");
		// The area arrows: a sprite (open) and a lock mark (closed).
		icons.moveAreaBtnPrefab.AddComponent<PackedSprite>();
		Part<Transform>(icons.lockAreaBtnPrefab.transform, "lock");
		// The art of vehicles and walking users: a sprite that turns with its direction.
		foreach (var path in new[] { "Map/Vehicles/Track/Track1", "Map/Vehicles/Track/Track2", "Map/Vehicles/Train/Train1", "Map/Vehicles/Ship/Ship1", "Map/Vehicles/Airplane/Airplane1", "Map/Users/User1" }) {
			// The prefab is named after the last path segment, e.g. Track1 from
			// Map/Vehicles/Track/Track1, and registered under the full path.
			var art = Resources.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
			// Art under Users turns with UserDirectionComponent, the rest with
			// VehicleDirectionComponent.
			Component turn = path.Contains("Users") ? art.AddComponent<UserDirectionComponent>() : art.AddComponent<VehicleDirectionComponent>();
			foreach (var side in new[] { "northEast", "northWest", "southEast", "southWest" }) {
				var sprite = new GameObject(side);
				sprite.transform.parent = art.transform;
				sprite.AddComponent<PackedSprite>();
				// Each side's sprite goes by reflection into the direction component's field of
				// the same name.
				turn.GetType().GetField(side).SetValue(turn, sprite);
			}
			Resources.Register(path, art);
		}
		// The six map parts are added before MapController.
		foreach (var t in new[] { typeof(MapQuestSelectController), typeof(MapVehicleController), typeof(MapNormalController),
			typeof(MapDecorationController), typeof(MapSpotController), typeof(MapUserController) }) c.AddComponent(t);
		// A listener object under the scene only when none exists; the component is added only to
		// such a child, so an existing listener elsewhere stays the only one.
		if (ServerUpdateListener.getInstance() == null) new GameObject("ServerUpdateListener").transform.parent = scene.transform;
		var listener = scene.transform.Find("ServerUpdateListener");
		if (listener != null) listener.gameObject.AddComponent<ServerUpdateListener>();
		var maker = map.AddComponent<MapMaker>();
		maker.shield = new GameObject("Shield").AddComponent<SimpleSprite>();
		maker.shield.transform.parent = map.transform;
		var controller = c.AddComponent<MapController>();
		// The inspector's map field on each part.
		foreach (var part in new MonoBehaviour[] { controller, c.GetComponent<MapVehicleController>(), c.GetComponent<MapNormalController>(), c.GetComponent<MapQuestSelectController>(), c.GetComponent<MapUserController>() }) {
			// Only parts with a public field named map of type Transform get the map; the rest are
			// left as they are.
			var f = part.GetType().GetField("map");
			if (f != null && f.FieldType == typeof(Transform)) f.SetValue(part, map.transform);
		}
		maker.mapController = controller;
	}

	internal static void Leave(MapController controller)
	{
		// The controller's parent is the MapScene root; Host.Destroy destroys it and runs one
		// frame.
		Host.Destroy(controller.transform.parent.gameObject);
	}

	[Fact]
	public void OwnMapIsBuiltFromContinentGet()
	{
		using var k = new Keep(true);
		bool wipeReady = false;
		// Registered before the scene is built, so the wipe-ready event cannot pass unseen.
		var probe = new GameObject("MapProbe").AddComponent<MapProbe>();
		// The or-assignment keeps the flag true once the event has come.
		probe.onEvent = e => wipeReady |= e == "MapWipeReadyEvent";
		EventDispatcher.addEventListener("MapWipeReadyEvent", probe, "On");
		var controller = MapScene();
		try {
			Assert.True(Host.Run(() => wipeReady));
			var area = GameModels.area_data;
			// Every spot of area 99 in the master data is in the built area.
			Assert.Equal(GameModels.master.area_spots[99].Count, area.spots.Count);
			Assert.Equal(new[] { "ud3" }, area.decorations.Select(d => d.decoration.id));
			Assert.Equal(new[] { "s1" }, area.vehicles.Keys);             // in transit
			// its arrival-time balloon above the truck
			Assert.Equal(new Vector3(0, 10, -1), area.vehicles["s1"].GetComponentInChildren<ArriveTimeBalloon>().transform.localPosition);
			Assert.Equal("s2", ((ShippingModel.Shipping)area.spotsVehicles[5][0]).id);   // arrived, icon on its spot
			// Keep(true) lets the map ask for walking users.
			Assert.True(Host.Run(() => Host.Methods().Contains("user/teaser_list")));
			Assert.Contains("\"continent\":99", Host.Server.Requests.First(r => r.method == "continent/get").json);
		} finally {
			// In the finally, so a failed assert still removes the listener before the probe goes.
			EventDispatcher.removeEventListener("MapWipeReadyEvent", probe, "On");
			Host.Destroy(probe.gameObject);
			Leave(controller);
		}
	}

	static T Button<T>(Transform parent, string name, MonoBehaviour script, string method) where T : Component
	{
		// A child button of type T whose tap calls method on script by name; the two public fields
		// are set by reflection, so any button type with them works and a type without them
		// throws.
		var go = new GameObject(name);
		go.transform.parent = parent;
		var b = go.AddComponent<T>();
		b.GetType().GetField("scriptWithMethodToInvoke").SetValue(b, script);
		b.GetType().GetField("methodToInvoke").SetValue(b, method);
		return b;
	}

	[Fact]
	public void TopMenuSavesTheQuestToggleAndMovesToTheOfficeThroughTheWipe()
	{
		// No Keep here: the finally restores the prefs key, scene names and objects itself.
		Host.Boot();
		var gui = new GameObject("MapGUISceneTest");
		var top = gui.AddComponent<MapTopController>();
		top.officeButton = Button<UIButton>(gui.transform, "Office", top, "OfficeButtonTap");
		top.decoButton = Button<UIButton>(gui.transform, "Deco", top, "DecoButtonTap");
		top.mapButton = Button<UIButton>(gui.transform, "Map", top, "MapButtonTap");
		top.wipButton = Button<UIButton>(gui.transform, "WIP", top, "WIPButtonTap");
		top.questButton = Button<UIStateToggleBtn>(gui.transform, "Quest", top, "QuestButtonTap");
		var router = gui.AddComponent<MapGUIController>();
		router.mapTopController = top;
		// The key the quest toggle is saved under for this player.
		string key = "QuestPlaying" + GameModels.user.UserId();
		int saved = PlayerPrefs.GetInt(key);
		int logCount = SceneController.SceneLog.Get().Count;
		GameObject back = null;
		try {
			// Frames for a second with a condition that never holds, so the top menu starts; the
			// false result is ignored.
			Host.Run(() => false, 1f);
			int shown = PlayerPrefs.GetInt(key);
			// Each tap flips the saved value between 0 and 1: first to 1 - shown, then back to
			// shown.
			top.QuestButtonTap();
			Assert.Equal(1 - shown, PlayerPrefs.GetInt(key));
			top.QuestButtonTap();
			Assert.Equal(shown, PlayerPrefs.GetInt(key));
			// A panel's return to the top reaches the top menu through the router.
			EventDispatcher.dispatchEvent("MapTopEvent", "INFO");
			// A tween on the office button shows the top menu handled the event.
			Assert.True(iTween.Count(top.officeButton.gameObject) > 0);

			int loaded = Engine.LoadedScenes.Count;
			top.officeButton.Tap();
			Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(loaded).Contains("OfficeScene")));
			Assert.Equal("Office", SceneController.currentScene);
			// The last scene log entry loaded OfficeScene alone.
			Assert.Equal(new[] { "OfficeScene" }, (string[])SceneController.SceneLog.Get().Last()["load"]);
			loaded = Engine.LoadedScenes.Count;
			// Records the MapGUIScene object made on the way back, for the checks and the finally.
			Engine.SceneBuilders["MapGUIScene"] = () => back = new GameObject("MapGUIScene");
			SceneController.Back();
			// Back pops its entry, bringing the log to its starting length, and loads MapGUIScene
			// then MapScene.
			Assert.True(Host.Run(() => SceneController.SceneLog.Get().Count == logCount));
			Assert.Equal(new[] { "MapGUIScene", "MapScene" }, Engine.LoadedScenes.Skip(loaded));
			// The scene loaded on the way back sits under /TempScenes, so the next move clears it.
			Assert.Same(GameObject.Find("/TempScenes"), back.transform.parent?.gameObject);
		} finally {
			Engine.SceneBuilders.Remove("MapGUIScene");
			if (back) Host.Destroy(back);
			PlayerPrefs.SetInt(key, saved);
			// before takes whatever scene is current now and current is set to Map.
			SceneController.beforeScene = SceneController.currentScene;
			SceneController.currentScene = "Map";
			// Unity's bool test on the object skips a root already destroyed.
			if (gui) Host.Destroy(gui);
		}
	}

	// ---- MAP-3 … MAP-11 ----

	// What a test changes of the user, the scenes and the wandering users, put back at its end.
	sealed class Keep : IDisposable
	{
		/// <summary>
		/// Figures read in the constructor after Boot and put back in Dispose.
		/// </summary>
		readonly int credit, cash, gas, cheer, log;
		readonly string current = SceneController.currentScene, before = SceneController.beforeScene;
		readonly SceneController.TypeChange type = SceneController.typeChange;
		readonly float teaserTime = MapGlobalController.CurrentTime;
		readonly List<UserModel.User> teasers = MapGlobalController.Teasers;
		/// <summary>
		/// Roots are destroyed in Dispose; the bool test skips any already destroyed during the
		/// test.
		/// </summary>
		public readonly List<GameObject> Roots = new List<GameObject>();
		public Keep(bool walkers = false)
		{
			Host.Boot();
			// Cleared so Count and Sent see only this test's requests.
			Host.Server.ClearRequests();
			var u = GameModels.user;
			credit = u.Credit(); cash = u.Cash(); gas = u.Gas(); cheer = u.CheerCount();
			log = SceneController.SceneLog.Get().Count;
			// Walking users come from user/teaser_list only when asked for; else the cache has none.
			MapGlobalController.CurrentTime = walkers ? -1000f : Time.time;
			// An empty list, so no walkers appear.
			if (!walkers) MapGlobalController.Teasers = new List<UserModel.User>();
		}
		public void Dispose()
		{
			// Waits out replies in flight first, so none lands after the restore.
			Host.Settle();
			AlertController.GetInstance().CloseAllAlert();
			Host.Server.ResetReplies();
			foreach (var go in Roots) if (go) UnityEngine.Object.Destroy(go);
			Engine.Frame();
			while (UIManager.instance.InputLocked) UIManager.instance.UnlockInput();
			var u = GameModels.user;
			u.Credit(credit); u.Cash(cash); u.Gas(gas); u.CheerCount(cheer); u.IsRuined(false);
			// Any partner map the test made is taken down.
			GameModels.partner.DestroyPartnerMap();
			// The area goes back to 99, the area the tests start on, not a value read at the
			// start.
			AreaDataModel.SetAreaID(99);
			MapGlobalController.CurrentTime = teaserTime; MapGlobalController.Teasers = teasers;
			var l = SceneController.SceneLog.Get();
			while (l.Count > log) l.RemoveAt(l.Count - 1);
			// The scene names and change type read when Keep was made.
			SceneController.currentScene = current; SceneController.beforeScene = before; SceneController.typeChange = type;
		}
	}

	// MapScene built and its map made (MapWipeReadyEvent seen).
	static MapController Built(Keep k)
	{
		// Set by any event the probe receives.
		bool ready = false;
		var probe = new GameObject("MapProbe").AddComponent<MapProbe>();
		probe.onEvent = e => ready = true;
		EventDispatcher.addEventListener("MapWipeReadyEvent", probe, "On");
		try {
			var c = MapScene();
			// The scene root goes into Roots so Dispose destroys it.
			k.Roots.Add(c.transform.parent.gameObject);
			Assert.True(Host.Run(() => ready));
			return c;
		} finally {
			EventDispatcher.removeEventListener("MapWipeReadyEvent", probe, "On");
			Host.Destroy(probe.gameObject);
		}
	}

	// A tap on the map's plane, as the engine sends it to MapMaker.
	static void TapMap(MapController c, Vector3 local)
	{
		var map = c.areaData.map;
		// The map-local point turns into a world point, which is set as the mouse position the
		// maker reads.
		ToughToMouseConverter.worldMousePosition = map.TransformPoint(local);
		var maker = map.GetComponent<MapMaker>();
		// Down then up at the same point makes one tap.
		maker.OnMouseDown();
		maker.OnMouseUp();
	}
	/// <summary>
	/// Fractional indices are allowed: Cell(33, 10) lies past a 30-cell-wide area's east edge.
	/// </summary>
	static Vector3 Cell(float x, float y) { return MapUtil.IndexToPosition3D(x, y); }
	/// <summary>
	/// Waits until the scene is among those loaded after the given count.
	/// </summary>
	static void Moved(int loaded, string scene) { Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(loaded).Contains(scene))); }
	/// <summary>
	/// Counts the requests of that method since Keep cleared them.
	/// </summary>
	static int Count(string method) { return Host.Server.Requests.Count(r => r.method == method); }
	/// <summary>
	/// Reads the top alert's data; throws when no alert is open.
	/// </summary>
	static object Data(string key) { return ((Hashtable)Host.TopAlert()["data"])[key]; }

	// A part at a path under root, made as needed.
	static T Part<T>(Transform root, string path) where T : Component
	{
		// Each segment is found under the current root or made there: "Text/NameText" gives Text,
		// then NameText under it.
		foreach (var name in path.Split('/')) {
			var next = root.Find(name);
			if (next == null) { next = new GameObject(name).transform; next.parent = root; }
			root = next;
		}
		// A Transform is returned as is, since each object has one; other types reuse the
		// component if present or add one.
		return typeof(T) == typeof(Transform) ? (T)(Component)root : root.GetComponent<T>() ?? root.gameObject.AddComponent<T>();
	}
	static GameObject Root(Keep k, string name)
	{
		var root = new GameObject(name);
		// Inactive, so components added next start only when the test sets the root active; the
		// root goes into Roots.
		root.active = false;
		k.Roots.Add(root);
		return root;
	}

	[Fact]
	public void TapPastAnOpenEdgeMovesToTheNeighbouringArea()
	{
		using var k = new Keep();
		// Kept and put back in the finally.
		var opened = GameModels.user.OpenedAreas();
		try {
			// Area 1, with area 2 to its east opened (to its west there is none).
			GameModels.user.OpenedAreas(new[] { 99, 1, 2 });
			// Set before Built, so the map made is area 1.
			AreaDataModel.SetAreaID(1);
			Assert.Equal(1, AreaDataModel.GetAreaID());
			var c = Built(k);
			// Area 1 is 30 cells wide, so x 33 lies past its east edge.
			Assert.Equal(30, c.areaData.master_area.width);
			int loaded = Engine.LoadedScenes.Count;
			TapMap(c, Cell(-4, 10));   // past the west edge: nothing
			// Past the east edge, where area 2 is opened: the map moves there.
			TapMap(c, Cell(33, 10));
			Moved(loaded, "MapScene");
			Assert.Equal(2, AreaDataModel.GetAreaID());
			// The move loads MapGUIScene and MapScene and logs them as one entry.
			Assert.Equal(new[] { "MapGUIScene", "MapScene" }, (string[])SceneController.SceneLog.Get().Last()["load"]);
			// A single MapScene load: the west tap made no move.
			Assert.Equal(1, Engine.LoadedScenes.Skip(loaded).Count(s => s == "MapScene"));
		} finally {
			GameModels.user.OpenedAreas(opened);
		}
	}

	[Fact]
	public void ContinentShowsLockedAndNewlyOpenedAreasAndATapGoesToThatMap()
	{
		using var k = new Keep();
		// Deleted, so area 1 shows as newly opened; the controller then stores the opened list
		// "[99,1]".
		string seen = "OPENED_AREA_" + GameModels.user.UserId();
		PlayerPrefs.DeleteKey(seen);
		var root = Root(k, "MapContinentScene");
		var continent = root.AddComponent<MapContinentController>();
		var button = Resources.CreatePrefab("AreaButton");
		button.AddComponent<Animation>();
		var lockMark = Resources.CreatePrefab("LockMark");
		lockMark.AddComponent<Animation>();
		// Buttons for areas 1 and 2, each given the button and lock-mark prefabs.
		continent.areaButtons = new[] { 1, 2 }.Select(id => {
			var b = Part<AreaButton>(root.transform, "Area" + id);
			b.areaID = id;
			b.buttonPrefab = button.AddComponent<UIButton>();
			b.lockMarkPrefab = lockMark;
			return b;
		}).ToArray();
		continent.beltelio_map_button = Part<Transform>(root.transform, "Beltelio");
		continent.pin = Part<Transform>(root.transform, "Pin");
		var drop = Part<Animation>(continent.pin, "Drop");
		try {
			// Activated once every field is set.
			root.active = true;
			var area1 = continent.areaButtons[0].transform;
			var area2 = continent.areaButtons[1].transform;
			// Area 1 opened since the last visit: its button, then a lock mark that animates away.
			Assert.True(Host.Run(() => drop.played.Count > 0 && area1.childCount == 2));
			// The button is the first child; the lock mark is second and has played one animation.
			Assert.NotNull(area1.GetComponentInChildren<UIButton>());
			Assert.Single(area1.Cast<Transform>().ElementAt(1).GetComponent<Animation>().played);
			// Area 2, still locked: only its lock mark and no button.
			Assert.Null(area2.GetComponentInChildren<UIButton>());
			Assert.Equal(1, area2.childCount);
			// The pin is placed on the Beltelio button.
			Assert.Equal(continent.beltelio_map_button.position, continent.pin.position);
			Assert.Equal("[99,1]", PlayerPrefs.GetString(seen));

			int loaded = Engine.LoadedScenes.Count;
			// The area 1 button goes to that area's map.
			area1.GetComponentInChildren<UIButton>().Tap();
			Moved(loaded, "MapScene");
			Assert.Equal(1, AreaDataModel.GetAreaID());
			Assert.Equal("Map", SceneController.currentScene);
		} finally {
			PlayerPrefs.DeleteKey(seen);
		}
	}

	// What MapGUIScene holds for a spot: the router and the spot info panel with its cash caution.
	static MapInfoController InfoPanel(Keep k)
	{
		// Inactive until filled; the panel parts are made under it by path.
		var t = Root(k, "MapGUISceneTest").transform;
		var info = Part<MapInfoController>(t, "MapInfo");
		// The info panel holds the city and building panels and brings them all back in.
		info.mapInfoPanel = Part<UIInteractivePanel>(t, "MapInfoPanel");
		info.mapInfoPanel.deactivateAllOnDismiss = true;
		info.panels = Part<UIPanelManager>(info.mapInfoPanel.transform, "Panels");
		info.buildingPanel = Part<UIPanel>(info.panels.transform, "BuildingPanel");
		info.cityPanel = Part<UIPanel>(info.panels.transform, "CityPanel");
		// Both panels get the category icon and the same seven texts under Text.
		foreach (var panel in new[] { info.buildingPanel.transform, info.cityPanel.transform }) {
			Part<PackedSprite>(panel, "CategoryIcon");
			foreach (var text in new[] { "NameText", "CategoryText", "CaptionText", "RewardBonusText", "RequiresText", "CashText", "TrustText" })
				Part<SpriteText>(panel, "Text/" + text);
		}
		Part<PackedSprite>(info.buildingPanel.transform, "Image");
		// Five stars, each with a filled and an empty icon.
		for (int i = 1; i <= 5; i++)
			foreach (var star in new[] { "StarIcon", "StarEmptyIcon" }) Part<Transform>(info.cityPanel.transform, "Stars/Star" + i + "/" + star);
		// The update button calls UpdateButtonTap on info by name.
		Button<UIButton>(Part<Transform>(info.cityPanel.transform, "Buttons"), "UpdateButton", info, "UpdateButtonTap");
		Part<Transform>(info.cityPanel.transform, "MaxRank");
		info.mapInfoAlertController = Part<MapInfoAlertController>(t, "MapInfoAlert");
		// The router gets the info controller, so it can route to it.
		Part<MapGUIController>(t, "Router").mapInfoController = info;
		t.gameObject.active = true;
		return info;
	}
	static string CityText(MapInfoController info, string name) { return info.cityPanel.transform.Find("Text/" + name).GetComponent<SpriteText>().Text; }

	// Fishport (spot 3, area 99): a fish city at rank 1.
	static MapInfoController OpenFishport(Keep k, MapController c)
	{
		var info = InfoPanel(k);
		// One frame so the panel starts before the tap.
		Engine.Frame();
		OpenCity(c, info, 15, 12, "Fishport");
		return info;
	}
	static void OpenCity(MapController c, MapInfoController info, int x, int y, string name)
	{
		// Taps 0.7 of a cell less on both axes than the city's index, then waits until the panel
		// names the city.
		TapMap(c, Cell(x - 0.7f, y - 0.7f));
		Assert.True(Host.Run(() => CityText(info, "NameText") == name));
	}

	[Fact]
	public void SpotInfoShowsTheCityAndUpgradeByCreditRaisesItsRank()
	{
		using var k = new Keep();
		var c = Built(k);
		var info = OpenFishport(k, c);
		Assert.Equal("CityPanel", info.panels.CurrentPanelName);
		Assert.True(info.mapInfoPanel.IsShowing);
		Assert.Equal("Fish City", CityText(info, "CategoryText"));
		// Rank 1 gives +0% reward bonus and one filled star of five.
		Assert.Equal("+0%", CityText(info, "RewardBonusText"));
		var stars = info.cityPanel.transform.Find("Stars");
		Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(1, 5).Select(i => stars.Find("Star" + i + "/StarIcon").gameObject.active));
		// RequiresText 10 is the credit price: the tap below takes the player's 50 credit to 40.
		Assert.Equal(new[] { "10", "2", "50" }, new[] { "RequiresText", "CashText", "TrustText" }.Select(n => CityText(info, n)));
		var update = info.cityPanel.transform.Find("Buttons/UpdateButton").GetComponent<UIButton>();
		Assert.True(update.controlIsEnabled);

		// The panel closes, spot 3 is sent, and rank 2 shows both on the user's spot and on the
		// spot object in the map.
		update.Tap();
		Assert.True(Host.Run(() => !info.mapInfoPanel.IsShowing));
		Assert.Equal(3.0, Sent("spot/upgrade_by_credit")["spot"]);
		Assert.Equal(40, GameModels.user.Credit());
		Assert.Equal(2, GameModels.user.UserSpots()[3].city_level);
		Assert.Equal(2, c.areaData.GetSpotObj(3).GetComponent<SpotComponent>().spot.city_level);
	}

	[Fact]
	public void EachOpeningShowsTheUpgradeStateOfTheCityOpened()
	{
		using var k = new Keep();
		// Millbrook opened at rank 5; Hilltown at rank 4, whose upgrade costs 80 credit (the player has 50).
		Host.Server.SetReply("continent/get", Host.Server.GetReply("continent/get").Replace("\"6\":{\"is_opened\":true,\"city_level\":1}", "\"6\":{\"is_opened\":true,\"city_level\":4}")
			.Replace("\"7\":{\"is_opened\":false,\"city_level\":1}", "\"7\":{\"is_opened\":true,\"city_level\":5}"));
		var c = Built(k);
		var info = InfoPanel(k);
		Engine.Frame();
		var t = info.cityPanel.transform;
		var update = t.Find("Buttons/UpdateButton").GetComponent<UIButton>();
		// Millbrook at rank 5 opens first, so the panel has shown the max rank before Hilltown.
		OpenCity(c, info, 17, 8, "Millbrook");
		info.CloseButtonTap();
		OpenCity(c, info, 4, 10, "Hilltown");
		// Hilltown's upgrade needs 80 credit, more than the 50 held, so the button is disabled.
		Assert.False(update.controlIsEnabled);
		// The costs in front of the MAX marker again.
		Assert.All(new[] { "Buttons", "Text/RequiresText", "Text/CashText", "Text/TrustText" }, p => Assert.True(t.Find(p).localPosition.z < t.Find("MaxRank").localPosition.z));
		info.CloseButtonTap();
		// Fishport's upgrade is enabled again, and the tap sends spot 3.
		OpenCity(c, info, 15, 12, "Fishport");
		update.Tap();
		Assert.True(Host.Run(() => !info.mapInfoPanel.IsShowing));
		Assert.Equal(3.0, Sent("spot/upgrade_by_credit")["spot"]);
	}

	[Fact]
	public void UpgradeByCashAsksFirstAndShortCashLeadsToTheCashStore()
	{
		using var k = new Keep();
		// The gas/cash HUD of CommonGUIScene, whose cash store the error's Yes opens.
		var hudRoot = Root(k, "GasCashController");
		var hud = hudRoot.AddComponent<GasCashController>();
		// Each field of these types gets a child named after it with that component; Transform
		// fields get a plain child.
		foreach (var f in typeof(GasCashController).GetFields().Where(f => f.FieldType == typeof(SpriteText) || f.FieldType == typeof(PackedSprite) || f.FieldType == typeof(Transform) || f.FieldType == typeof(UIPanelManager) || f.FieldType == typeof(UIInteractivePanel) || typeof(BaseList).IsAssignableFrom(f.FieldType)))
			f.SetValue(hud, f.FieldType == typeof(Transform) ? Part<Transform>(hudRoot.transform, f.Name) : hudRoot.transform.Find(f.Name) ?? (object)Part<Transform>(hudRoot.transform, f.Name).gameObject.AddComponent(f.FieldType));
		// CashPanel is the panel the cash error's Yes should show.
		Part<UIInteractivePanel>(hud.gasCashPanels.transform, "CashPanel");
		hudRoot.active = true;
		var c = Built(k);
		var info = OpenFishport(k, c);

		// The cash upgrade asks first with a CashCaution (W15) for 2 cash.
		info.CushButtonTap();
		Assert.Equal("CashCaution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W15), Data("message"));
		Assert.Equal(2, Data("cash"));
		// Yes sends upgrade_by_cash for spot 3 and leaves 50 - 2 = 48 cash, with no alert left.
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => !info.mapInfoPanel.IsShowing));
		Assert.Equal(3.0, Sent("spot/upgrade_by_cash")["spot"]);
		Assert.Equal(48, GameModels.user.Cash());
		Assert.Null(Host.TopAlert());

		// Short of cash: the caution's Yes opens the cash error, whose Yes opens the cash store.
		GameModels.user.Cash(1);
		info = OpenFishport(k, c);
		info.CushButtonTap();
		AlertController.GetInstance().YesButtonTap();
		Assert.Equal("CashError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W28), Data("message"));
		// The error's Yes closes it and shows CashPanel, and no second upgrade request went out.
		AlertController.GetInstance().YesButtonTap();
		Assert.Null(Host.TopAlert());
		Assert.True(Host.Run(() => hud.gasCashPanels.CurrentPanelName == "CashPanel"));
		Assert.Equal(1, Count("spot/upgrade_by_cash"));
	}

	[Fact]
	public void WalkingUsersWalkOnVisiblyAfterTheirStopAtACity()
	{
		using var k = new Keep(walkers: true);
		var c = Built(k);
		// The two walkers come from the teaser list.
		Assert.True(Host.Run(() => c.areaData.users.Count == 2));
		int lines = Engine.LogLines.Count;
		foreach (GameObject user in c.areaData.users.Values) {
			var walker = user.GetComponent<MapUserComponent>();
			// Each walker hides at the city it reached, shows again and then moves with its sprite
			// active.
			Assert.True(Host.Run(() => !user.active));   // hidden at the city it reached
			Assert.True(Host.Run(() => user.active));
			var at = user.transform.localPosition;
			Assert.True(Host.Run(() => user.active && walker.anim.gameObject.active && user.transform.localPosition != at));
		}
		// No line logged while they walked mentions an exception.
		Assert.DoesNotContain(Engine.LogLines.Skip(lines), l => l.Contains("Exception"));
	}

	[Fact]
	public void TwoTapsOnAWanderingUserOpenThatUsersMap()
	{
		using var k = new Keep(walkers: true);
		var c = Built(k);
		// Waits for Alice (u2001) to be placed and visible.
		Assert.True(Host.Run(() => c.areaData.users.ContainsKey("u2001") && c.areaData.users["u2001"].active));
		var alice = c.areaData.users["u2001"];
		var walker = alice.GetComponent<MapUserComponent>();
		// A tap 4 units above her: the first pauses her and shows her name, with no request yet.
		TapMap(c, alice.transform.localPosition + new Vector3(0, 4, 0));
		Assert.True(walker.IsPause());
		Assert.True(Host.Run(() => alice.GetComponentsInChildren<SpriteText>(true).Any(t => t.Text == "Alice")));
		Assert.Equal(0, Count("partner/get"));

		// A second tap at the same spot opens her map, its GUI built by TopMenus.
		ToMap(BuildMapScene, TopMenus, () => TapMap(c, alice.transform.localPosition + new Vector3(0, 4, 0)));
		// Her map's top is the partner panel, not the own top menu.
		var top = GameObject.Find("/TempScenes/MapGUIScene/PartnerTop").GetComponent<MapTopPartnerController>();
		Assert.False(GameObject.Find("/TempScenes/MapGUIScene").transform.Find("Top").gameObject.active);
		Assert.True(Host.Run(() => top.windowsPanel.IsShowing && top.partnerNameText.Text == "Alice"));
		// Her level 6 and 28 of 30 cheers.
		Assert.Equal("6 28 / 30", top.partnerLevelText.Text + " " + top.cheerText.Text);
		Assert.Equal("u2001", Sent("partner/get")["partner"]);
		Assert.Equal("u2001", Sent("shipping/list")["partner"]);
		Assert.Equal("u2001", Sent("continent/get")["partner"]);
		Assert.Equal("Alice", GameModels.partner_user.Name());
		Assert.True(GameModels.partner_user.IsPartner());
		// The player's cheer count is 2 on her map.
		Assert.Equal(2, GameModels.user.CheerCount());
		Assert.Equal(99, AreaDataModel.GetAreaID());
		Assert.Equal(SceneController.TypeChange.MAP_TO_PARTNERMAP, SceneController.typeChange);
		// Settles so no reply is in flight before going back.
		Assert.True(Host.Settle());

		// Back: the partner's map is gone before the own map wakes and asks for its continent; the own top menu is back.
		ToMap(BuildMapScene, TopMenus, top.BackButtonTap);
		// The new map root goes into Roots for Dispose.
		k.Roots.Add(MapController.Instance().transform.parent.gameObject);
		Assert.Null(GameModels.partner_user);
		// The own continent/get carries no partner.
		Assert.Null(Sent("continent/get")["partner"]);
		var gui = GameObject.Find("/TempScenes/MapGUIScene").transform;
		k.Roots.Add(gui.gameObject);
		Assert.True(gui.Find("Top").gameObject.active);
		Assert.False(gui.Find("PartnerTop").gameObject.active);
	}

	// What MapGUIScene holds of the top menus: the own one, the partner panel and the listener that chooses between them.
	static void TopMenus()
	{
		// The GUI root gets Top, PartnerTop and Router as children.
		var t = Make(null, "MapGUIScene").transform;
		var own = Fill(Make<MapTopController>(t, "Top:MapTopController"));
		var top = Make<MapTopPartnerController>(t, "PartnerTop:MapTopPartnerController");
		// Each GameObject field gets a child with Animation named after it, so the tests can read
		// what it played.
		foreach (var f in typeof(MapTopPartnerController).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			f.SetValue(top, Part<Animation>(top.transform, f.Name).gameObject);
		Fill(top);
		var router = Make<MapGUIController>(t, "Router:MapGUIController");
		router.mapTopController = own;
		router.mapTopPartnerController = top;
		t.gameObject.active = true;
	}

	[Fact]
	public void PartnerTopPanelShowsTheUserAndAddsThemAsPartner()
	{
		using var k = new Keep();
		// A user the server cannot give: no map is made, and nothing is thrown.
		int lines = Engine.LogLines.Count;
		bool made = false;
		// The error reply for partner/get; Settle then waits it out.
		Host.Server.SetReply("partner/get", "{\"status\":\"error\",\"message\":\"no such user\"}");
		GameModels.teaser_user.MakeUserMap(new UserModel.User("u3001,Carol,3,False,3,20"), new CallableAction(() => made = true));
		Assert.True(Host.Settle());
		// The callback never ran, so no map was made.
		Assert.False(made);
		Assert.DoesNotContain(Engine.LogLines.Skip(lines), l => l.Contains("Exception"));
		// A good reply for Carol with 28 cheers left.
		Host.Server.SetReply("partner/get", "{\"status\":\"ok\",\"id\":\"u3001\",\"name\":\"Carol\",\"image\":\"3\",\"level\":3,\"credit\":20,\"remaining_cheer_count\":28,\"opened_areas\":[99]}");
		GameModels.teaser_user.MakeUserMap(new UserModel.User("u3001,Carol,3,False,3,20"), new CallableAction(() => made = true));
		Assert.True(Host.Run(() => made));
		// The partner panel is made on an inactive root, its fields set by hand and, for each
		// SpriteText field, by reflection.
		var t = Root(k, "MapGUISceneTest").transform;
		var top = t.gameObject.AddComponent<MapTopPartnerController>();
		top.windowsPanel = Part<UIInteractivePanel>(t, "WindowsPanel");
		top.giftPanel = Part<UIInteractivePanel>(t, "GiftPanel");
		top.backButton = Part<Animation>(t, "BackButton").gameObject;
		top.sendGiftButton = Part<Animation>(t, "SendGiftButton").gameObject;
		top.addPartnerButton = Part<Animation>(t, "AddPartnerButton").gameObject;
		top.addPartnerAnimePanel = Part<UIInteractivePanel>(t, "AddPartnerAnimePanel");
		top.addPartnerDoneAnime = Part<Animation>(t, "AddPartnerDoneAnime");
		top.imageBox = Part<Transform>(t, "ImageBox");
		top.expBar = Part<Transform>(t, "ExpBar");
		foreach (var f in typeof(MapTopPartnerController).GetFields().Where(f => f.FieldType == typeof(SpriteText)))
			f.SetValue(top, Part<SpriteText>(t, f.Name));
		t.gameObject.active = true;
		Assert.True(Host.Run(() => top.addPartnerButton.animation.played.Contains("NextButtonAnime")));
		Assert.True(top.windowsPanel.IsShowing);
		// Her name, level and credit; creditText 50 is the player's own credit; 28 of 30 cheers.
		Assert.Equal(new[] { "Carol", "3", "20", "50", "28 / 30" }, new[] { top.partnerNameText, top.partnerLevelText, top.partnerCreditText, top.creditText, top.cheerText }.Select(x => x.Text));
		Assert.Equal(1, top.imageBox.childCount);
		// The send-gift button plays nothing and can_send_gift is not asked for this user.
		Assert.Empty(top.sendGiftButton.animation.played);
		Assert.Equal(0, Count("partner/can_send_gift"));

		// Adding sends partner/offer for u3001; the done animation panel shows, then hides.
		top.NaviAddPartnerButtonTap();
		Assert.True(Host.Run(() => top.addPartnerAnimePanel.IsShowing));
		Assert.Equal("u3001", Sent("partner/offer")["user"]);
		Assert.Equal("NextButtonAnimeDismiss", top.addPartnerButton.animation.played.Last());
		Assert.NotEmpty(top.addPartnerDoneAnime.played);
		Assert.True(Host.Run(() => !top.addPartnerAnimePanel.IsShowing));

		// Back from a partner's map entered from the map.
		SceneController.beforeScene = "Map";
		int loaded = Engine.LoadedScenes.Count;
		// Back from a map entered from the map loads MapScene with change type PARTNERMAP_TO_MAP.
		top.BackButtonTap();
		Moved(loaded, "MapScene");
		Assert.Equal(SceneController.TypeChange.PARTNERMAP_TO_MAP, SceneController.typeChange);
	}

	// A partner's map, entered as MAP-7 enters it: Alice, a partner, with her truck ps1 on its way.
	static MapController AlicesMap(Keep k)
	{
		bool made = false;
		GameModels.teaser_user.MakeUserMap(new UserModel.User("u2001,Alice,1,True,6,80"), new CallableAction(() => made = true));
		Assert.True(Host.Run(() => made));
		var c = Built(k);
		// The last continent/get carried Alice's id.
		Assert.Contains("\"partner\":\"u2001\"", Host.Server.Requests.Last(r => r.method == "continent/get").json);
		// The game has run longer than the cheer wait (5 s of real time), as it has on a device by now.
		while (Time.realtimeSinceStartup < 5.5f) System.Threading.Thread.Sleep(100);
		return c;
	}

	[Fact]
	public void TapOnAPartnersTruckCheersItAndASecondTapWithin5SecondsIsRefused()
	{
		using var k = new Keep();
		var c = AlicesMap(k);
		var truck = c.areaData.vehicles["ps1"].transform;
		var move = truck.GetComponent<MapVehicleComponent>();
		// The first tap cheers the truck: cheer count 2 becomes 3, shipping ps1 is sent and the
		// truck takes CHEER mode.
		TapMap(c, truck.localPosition);
		Assert.True(Host.Run(() => GameModels.user.CheerCount() == 3));
		Assert.Equal("ps1", Sent("shipping/cheer")["shipping"]);
		Assert.Equal(MapVehicleComponent.Mode.CHEER, move.mode);   // the truck jumps ahead
		Assert.Null(Host.TopAlert());

		// Waits for MOVE again before the second tap.
		Assert.True(Host.Run(() => move.mode == MapVehicleComponent.Mode.MOVE));
		// The second tap within 5 seconds is refused with a ServerError alert and its message;
		// still one cheer request.
		TapMap(c, truck.localPosition);
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		Assert.Equal("You can't cheer same partner in less than 5 seconds", Data("message"));
		Assert.Equal(1, Count("shipping/cheer"));
	}

	[Fact]
	public void CheerRefusedByTheServerShowsItsMessage()
	{
		using var k = new Keep();
		// The server's error reply: its message is shown and the cheer count stays 2.
		Host.Server.SetReply("shipping/cheer", "{\"status\":\"error\",\"error\":\"CheerLimit\",\"message\":\"No cheers left for today\"}");
		var c = AlicesMap(k);
		TapMap(c, c.areaData.vehicles["ps1"].transform.localPosition);
		Assert.True(Host.Run(() => Host.TopAlert() != null));
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		Assert.Equal("No cheers left for today", Data("message"));
		Assert.Equal(2, GameModels.user.CheerCount());
	}

	[Fact]
	public void RuinedCompanyIsRecoveredFromItsMap()
	{
		using var k = new Keep();
		// The ruin animation, registered under Map/RuinAnimation with Animation and
		// OpeningController.
		var opening = Resources.CreatePrefab("RuinAnimation");
		opening.AddComponent<Animation>();
		opening.AddComponent<OpeningController>();
		Resources.Register("Map/RuinAnimation", opening);
		// Counts MapReadyEvent calls on the probe.
		int ready = 0;
		var probe = new GameObject("MapProbe").AddComponent<MapProbe>();
		k.Roots.Add(probe.gameObject);
		probe.onEvent = e => ready++;
		EventDispatcher.addEventListener("MapReadyEvent", probe, "On");
		try {
			// Set before the map is built.
			GameModels.user.IsRuined(true);
			var c = Built(k);
			// The ruined map locks input and has not sent a ready event.
			Assert.True(Host.Run(() => UIManager.instance.InputLocked));
			Assert.Equal(0, ready);
			// A tap anywhere unlocks input and shows the W96 message.
			TapMap(c, Cell(10, 10));
			Assert.False(UIManager.instance.InputLocked);
			Assert.Equal(Word(WordManager.W96), Data("message"));
			// OK recovers the company: one company/recover, and gas is 50.
			AlertController.GetInstance().OkButtonTap();
			Assert.True(Host.Run(() => !GameModels.user.IsRuined()));
			Assert.Equal(1, Count("company/recover"));
			Assert.Equal(50, GameModels.user.Gas());
			// The ruin animation ends with its event; then a tap anywhere returns to the normal map.
			var anim = GameObject.Find("RuinAnimation(Clone)") ?? GameObject.Find("RuinAnimation");
			anim.SendMessage("OnAnimationFinish");
			Engine.QueueClick("");
			// Ready comes exactly once, then the ruin controller is removed.
			Assert.True(Host.Run(() => ready == 1));
			Assert.True(Host.Run(() => c.GetComponent<MapRuinController>() == null));
		} finally {
			// The probe itself is in Roots, so Dispose destroys it.
			EventDispatcher.removeEventListener("MapReadyEvent", probe, "On");
		}
	}

	[Fact]
	public void CargoCatalogueShowsThePickedCityTypesCargoesTwoARowAndGoesBack()
	{
		using var k = new Keep();
		// The saved catalogue is deleted, so it is fetched from the server.
		PlayerPrefs.DeleteKey("cargo/available");
		// Farming has three cargoes, fish two and wood one; plant has none.
		Host.Server.SetReply("cargo/available", "{\"status\":\"ok\",\"cargoes\":{\"farming\":[{\"id\":1},{\"id\":2},{\"id\":3}],\"fish\":[{\"id\":11},{\"id\":12}],\"wood\":[{\"id\":21}]}}");
		CargoesController c = null;
		Engine.SceneBuilders["CargoesScene"] = () => {
			var root = Make(null, "CargoesScene");
			k.Roots.Add(root);
			c = root.AddComponent<CargoesController>();
			var cargoes = c.mapInfoCargoListController = Make<MapInfoCargoListController>(root.transform, "CargoList:MapInfoCargoListController");
			cargoes.list = Make<UIScrollList>(cargoes.transform, "List:UIScrollList");
			// Each row holds two cards, each with an Image and a controller.
			cargoes.listItem = Row(root.transform, "CargoRow", "CargoCard0", "CargoCard0/Image", "CargoCard0/MapInfoCargoItemController:MapInfoCargoItemController",
				"CargoCard1", "CargoCard1/Image", "CargoCard1/MapInfoCargoItemController:MapInfoCargoItemController");
			root.active = true;
		};
		// Each row as its two cards' cargo images ("-" for none).
		Func<string> rows = () => string.Join("|", Enumerable.Range(0, c.mapInfoCargoListController.list.Count).Select(i => string.Join(" ",
			new[] { "CargoCard0", "CargoCard1" }.Select(n => Item(c.mapInfoCargoListController.list, i).Find(n + "/Image").Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).FirstOrDefault() ?? "-"))));
		try {
			int loaded = Engine.LoadedScenes.Count;
			// An OfficeScene root with OfficeController; its cargoes tap makes the move.
			Root(k, "OfficeScene").AddComponent<OfficeController>().CargoesButtonTap();
			Moved(loaded, "CargoesScene");
			Assert.True(Host.Run(() => c != null && c.mapInfoCargoListController.list.Count == 2 && !UIManager.instance.InputLocked));
			// Three farming cargoes two to a row: "1 2|3 -", the empty card shown as "-".
			Assert.Equal("1 2|3 -", rows());
			c.FishButtonTap();
			Assert.True(Host.Run(() => rows() == "11 12" && !UIManager.instance.InputLocked));
			c.WoodButtonTap();
			Assert.True(Host.Run(() => rows() == "21 -" && !UIManager.instance.InputLocked));
			// A single cargo/available request served every type.
			Assert.Equal(1, Count("cargo/available"));
			c.PlantButtonTap();
			// Plant has none, so there are no rows.
			Assert.True(Host.Run(() => rows() == "" && !UIManager.instance.InputLocked));
			loaded = Engine.LoadedScenes.Count;
			c.BackToOfficeButtonTap();
			Moved(loaded, "OfficeScene");
			Assert.Equal("Office", SceneController.currentScene);
			// c compares null once Unity has destroyed the scene.
			Assert.True(Host.Run(() => c == null));
		} finally { Engine.SceneBuilders.Remove("CargoesScene"); PlayerPrefs.DeleteKey("cargo/available"); }
	}
}

/// <summary>
/// A MonoBehaviour target for EventDispatcher listeners, registered with the method name "On".
/// </summary>
public class MapProbe : MonoBehaviour
{
	/// <summary>
	/// Set by each test before it registers the probe.
	/// </summary>
	public Action<string> onEvent;
	/// <summary>
	/// Called by name by the dispatcher; the value passed in is not used.
	/// </summary>
	public void On(object value) { onEvent("MapWipeReadyEvent"); }
}
