// Jobs MAP-1 … MAP-11 and the scene moves from the map; the map GUI router (MapGUIController).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	// What MapScene holds: the controller with its parts, the map with its layers, a zoomable camera.
	static MapController MapScene()
	{
		// A decoration's art: a sprite with the decoration component (unless a test already serves one).
		foreach (var id in new[] { 1, 2, 101 }) {
			var art = Resources.Load(DecorationModel.GetPrefabPath(id)) as GameObject;
			if (art != null && art.GetComponent<MapDecorationComponent>() != null) continue;
			var prefab = Resources.CreatePrefab("Deco" + id);
			prefab.AddComponent<SpriteManager>();
			prefab.AddComponent<MapDecorationComponent>().mapSize = new Vector2(id == 1 ? 1 : 2, id == 1 ? 1 : 2);
			var sprite = new GameObject("Sprite");
			sprite.transform.parent = prefab.transform;
			sprite.AddComponent<PackedSprite>();
			Resources.Register(DecorationModel.GetPrefabPath(id), prefab);
		}
		var temp = GameObject.Find("/TempScenes") ?? new GameObject("TempScenes");
		var scene = new GameObject("MapScene");
		scene.transform.parent = temp.transform;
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
		var icons = c.AddComponent<MapObjIconFactory>();
		// The icon factory's prefabs, set in the inspector: blank art.
		foreach (var f in typeof(MapObjIconFactory).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			f.SetValue(icons, Resources.CreatePrefab(f.Name));
		icons.map_count_number_prefab.AddComponent<SpriteText>();
		var label = new GameObject("Time");
		label.transform.parent = icons.arriveTimeBalloon.transform;
		icons.arriveTimeBalloon.AddComponent<ArriveTimeBalloon>().timeLabel = label.AddComponent<SpriteText>();
		// The art of vehicles and walking users: a sprite that turns with its direction.
		foreach (var path in new[] { "Map/Vehicles/Track/Track1", "Map/Vehicles/Track/Track2", "Map/Vehicles/Train/Train1", "Map/Vehicles/Ship/Ship1", "Map/Vehicles/Airplane/Airplane1", "Map/Users/User1" }) {
			var art = Resources.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
			Component turn = path.Contains("Users") ? art.AddComponent<UserDirectionComponent>() : art.AddComponent<VehicleDirectionComponent>();
			foreach (var side in new[] { "northEast", "northWest", "southEast", "southWest" }) {
				var sprite = new GameObject(side);
				sprite.transform.parent = art.transform;
				sprite.AddComponent<PackedSprite>();
				turn.GetType().GetField(side).SetValue(turn, sprite);
			}
			Resources.Register(path, art);
		}
		foreach (var t in new[] { typeof(MapQuestSelectController), typeof(MapVehicleController), typeof(MapNormalController),
			typeof(MapDecorationController), typeof(MapSpotController), typeof(MapUserController) }) c.AddComponent(t);
		if (ServerUpdateListener.getInstance() == null) new GameObject("ServerUpdateListener").transform.parent = scene.transform;
		var listener = scene.transform.Find("ServerUpdateListener");
		if (listener != null) listener.gameObject.AddComponent<ServerUpdateListener>();
		var maker = map.AddComponent<MapMaker>();
		maker.shield = new GameObject("Shield").AddComponent<SimpleSprite>();
		maker.shield.transform.parent = map.transform;
		var controller = c.AddComponent<MapController>();
		// The inspector's map field on each part.
		foreach (var part in new MonoBehaviour[] { controller, c.GetComponent<MapVehicleController>(), c.GetComponent<MapNormalController>(), c.GetComponent<MapQuestSelectController>(), c.GetComponent<MapUserController>() }) {
			var f = part.GetType().GetField("map");
			if (f != null && f.FieldType == typeof(Transform)) f.SetValue(part, map.transform);
		}
		maker.mapController = controller;
		return controller;
	}

	static void Leave(MapController controller)
	{
		Host.Destroy(controller.transform.parent.gameObject);
	}

	[Fact]
	public void OwnMapIsBuiltFromContinentGet()
	{
		Host.Boot();
		Host.Server.ClearRequests();
		bool wipeReady = false;
		var probe = new GameObject("MapProbe").AddComponent<MapProbe>();
		probe.onEvent = e => wipeReady |= e == "MapWipeReadyEvent";
		EventDispatcher.addEventListener("MapWipeReadyEvent", probe, "On");
		var controller = MapScene();
		try {
			Assert.True(Host.Run(() => wipeReady));
			var area = GameModels.area_data;
			Assert.Equal(GameModels.master.area_spots[99].Count, area.spots.Count);
			Assert.Equal(new[] { "ud3" }, area.decorations.Select(d => d.decoration.id));
			Assert.Equal(new[] { "s1" }, area.vehicles.Keys);             // in transit
			Assert.Equal("s2", ((ShippingModel.Shipping)area.spotsVehicles[5][0]).id);   // arrived, icon on its spot
			Assert.True(Host.Run(() => Host.Methods().Contains("user/teaser_list")));
			Assert.Contains("\"continent\":99", Host.Server.Requests.First(r => r.method == "continent/get").json);
		} finally {
			EventDispatcher.removeEventListener("MapWipeReadyEvent", probe, "On");
			Host.Destroy(probe.gameObject);
			Leave(controller);
		}
	}

	static T Button<T>(Transform parent, string name, MonoBehaviour script, string method) where T : Component
	{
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
		string key = "QuestPlaying" + GameModels.user.UserId();
		int saved = PlayerPrefs.GetInt(key);
		int logCount = SceneController.SceneLog.Get().Count;
		try {
			Host.Run(() => false, 1f);
			int shown = PlayerPrefs.GetInt(key);
			top.QuestButtonTap();
			Assert.Equal(1 - shown, PlayerPrefs.GetInt(key));
			top.QuestButtonTap();
			Assert.Equal(shown, PlayerPrefs.GetInt(key));
			// A panel's return to the top reaches the top menu through the router.
			EventDispatcher.dispatchEvent("MapTopEvent", "INFO");
			Assert.True(iTween.Count(top.officeButton.gameObject) > 0);

			int loaded = Engine.LoadedScenes.Count;
			top.officeButton.Tap();
			Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(loaded).Contains("OfficeScene")));
			Assert.Equal("Office", SceneController.currentScene);
			Assert.Equal(new[] { "OfficeScene" }, (string[])SceneController.SceneLog.Get().Last()["load"]);
			loaded = Engine.LoadedScenes.Count;
			SceneController.Back();
			Assert.True(Host.Run(() => SceneController.SceneLog.Get().Count == logCount));
			Assert.Equal(new[] { "MapGUIScene", "MapScene" }, Engine.LoadedScenes.Skip(loaded));
		} finally {
			PlayerPrefs.SetInt(key, saved);
			SceneController.beforeScene = SceneController.currentScene;
			SceneController.currentScene = "Map";
			if (gui) Host.Destroy(gui);
		}
	}
}

public class MapProbe : MonoBehaviour
{
	public Action<string> onEvent;
	public void On(object value) { onEvent("MapWipeReadyEvent"); }
}
