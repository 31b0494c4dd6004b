// Jobs DEC-1 … DEC-4 and a special decoration won by a result (MapDecorationController.AddDecoration).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own map scene in code, drives it through taps and touches, and tears it
/// down in a finally block, so a failed assertion still destroys the scene before the next test
/// runs.
/// </summary>
public class DecorationTests
{
	// What MapScene holds: the map controller with its mode controllers, the map with its maker.
	sealed class Scene
	{
		public GameObject root;
		public MapController map;
		public MapDecorationController deco;
		public MapMaker maker;
		public MapDecoController gui;
		public MapTopController top;
		public GameObject guiRoot;
		/// <summary>
		/// This is null until the decoration controller has loaded its area, which is why Open
		/// waits on it before returning.
		/// </summary>
		public AreaDataModel Area { get { return deco.areaData; } }
		/// <summary>
		/// The Decorations child is found by name each time, so it resolves to the child Open
		/// creates under Map.
		/// </summary>
		public Transform Decorations { get { return map.map.Find("Decorations"); } }
	}

	static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// The tap is wired by method name to the given script, so a wrong name fails only when the
	/// button is tapped.
	/// </summary>
	static UIButton Button(Transform parent, string name, MonoBehaviour script, string method)
	{
		var b = Child(parent, name).AddComponent<UIButton>();
		b.scriptWithMethodToInvoke = script;
		b.methodToInvoke = method;
		return b;
	}

	// A decoration's art: a sprite with the decoration component.
	static void DecorationArt(int id, int size)
	{
		// The prefab is registered under DecorationModel.GetPrefabPath(id), so loading that id
		// finds it; mapSize makes the footprint size×size cells, so ids 1 and 4001 take one cell
		// and ids 2 and 101 take a 2×2 block.
		var prefab = Resources.CreatePrefab("Deco" + id);
		prefab.AddComponent<SpriteManager>();
		prefab.AddComponent<MapDecorationComponent>().mapSize = new Vector2(size, size);
		Child(prefab.transform, "Sprite").AddComponent<PackedSprite>();
		Resources.Register(DecorationModel.GetPrefabPath(id), prefab);
	}

	// Built as tests/MapTests.cs builds the map scene, with the decoration controller's inspector fields.
	static Scene Open()
	{
		Host.Boot();
		DecorationArt(1, 1);
		DecorationArt(2, 2);
		DecorationArt(101, 2);
		DecorationArt(4001, 1);
		var s = new Scene();
		s.root = new GameObject("MapScene");
		// While the root is inactive, Unity runs no Awake or Start on its components, so every
		// field below is assigned before any controller uses it.
		s.root.active = false;
		// The listener is added only when getInstance returns null, so an instance left from
		// earlier is reused rather than doubled.
		if (ServerUpdateListener.getInstance() == null) Child(s.root.transform, "ServerUpdateListener").AddComponent<ServerUpdateListener>();
		var mapObj = Child(s.root.transform, "Map");
		// These children are later found by name, as the Decorations property does, so their names
		// must stay exact.
		foreach (var n in new[] { "Maps", "Spots", "Decorations", "Vehicles", "Users", "Info", "Route" }) Child(mapObj.transform, n);
		var camera = Child(s.root.transform, "MapCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<ZoomableCamera>();
		var controllers = Child(s.root.transform, "MapController");
		var icons = controllers.AddComponent<MapObjIconFactory>();
		// Each public GameObject field of the icon factory gets its own empty prefab named after
		// the field; the next two lines then add the components that two of them need.
		foreach (var f in typeof(MapObjIconFactory).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			f.SetValue(icons, Resources.CreatePrefab(f.Name));
		icons.map_count_number_prefab.AddComponent<SpriteText>();
		icons.arriveTimeBalloon.AddComponent<ArriveTimeBalloon>();
		foreach (var t in new[] { typeof(MapQuestSelectController), typeof(MapVehicleController), typeof(MapNormalController), typeof(MapSpotController) })
			controllers.AddComponent(t);
		s.deco = controllers.AddComponent<MapDecorationController>();
		s.deco.decoGridPrefab = Resources.CreatePrefab("DecoGrid").transform;
		// The panel over a decoration being placed: Stash, Decide, Delete.
		var panel = Resources.CreatePrefab("DecoNewPanel").AddComponent<DecoNewPanel>();
		panel.stashButton = Button(panel.transform, "Stash", panel, "OnClickedStash");
		panel.decideButton = Button(panel.transform, "Decide", panel, "OnClickedDecide");
		panel.deleteButton = Button(panel.transform, "Delete", panel, "OnClickedDelete");
		s.deco.decoNewPanelPrefab = panel;
		s.maker = mapObj.AddComponent<MapMaker>();
		s.maker.shield = Child(mapObj.transform, "Shield").AddComponent<SimpleSprite>();
		s.map = controllers.AddComponent<MapController>();
		// The map transform is set only on parts that have a public field named map of type
		// Transform; parts without one are skipped.
		foreach (var part in new MonoBehaviour[] { s.map, controllers.GetComponent<MapVehicleController>(), controllers.GetComponent<MapNormalController>(), controllers.GetComponent<MapQuestSelectController>() }) {
			var f = part.GetType().GetField("map");
			if (f != null && f.FieldType == typeof(Transform)) f.SetValue(part, mapObj.transform);
		}
		s.maker.mapController = s.map;
		// Requests are cleared here, so Host.Methods and Sent later see only traffic from this
		// scene's load onward.
		Host.Server.ClearRequests();
		// Its objects wake as the map move loads it.
		Scenes.ToMap(() => s.root.active = true);
		// The wait holds until the area exists, refers to this map and has at least one
		// decoration. On timeout the root is destroyed before the assertion fails, so no
		// half-loaded scene survives into the next test.
		bool loaded = Host.Run(() => s.Area != null && s.Area.map == s.map.map && s.Area.decorations.Count > 0);
		// A reply a test set for the map's load is spent.
		Host.Server.ResetReplies();
		if (!loaded) Host.Destroy(s.root);
		Assert.True(loaded);
		return s;
	}

	// What MapGUIScene holds: the top menu, the router, and the decoration GUI waiting inactive.
	static void OpenGui(Scene s)
	{
		s.guiRoot = new GameObject("MapDecoGUIScene");
		var top = s.top = s.guiRoot.AddComponent<MapTopController>();
		top.officeButton = Button(s.guiRoot.transform, "Office", top, "OfficeButtonTap");
		top.decoButton = Button(s.guiRoot.transform, "Deco", top, "DecoButtonTap");
		top.mapButton = Button(s.guiRoot.transform, "Map", top, "MapButtonTap");
		top.wipButton = Button(s.guiRoot.transform, "WIP", top, "WIPButtonTap");
		top.questButton = Child(s.guiRoot.transform, "Quest").AddComponent<UIStateToggleBtn>();
		var router = s.guiRoot.AddComponent<MapGUIController>();
		router.mapTopController = top;
		var decoGui = Child(s.guiRoot.transform, "Deco");
		decoGui.active = false;
		var gui = s.gui = router.mapDecoController = decoGui.AddComponent<MapDecoController>();
		gui.panels = Child(decoGui.transform, "Panels").AddComponent<UIPanelManager>();
		var listPanel = Child(gui.panels.transform, "DecoPanel");
		listPanel.AddComponent<UIPanel>();
		gui.naviPanels = Child(decoGui.transform, "NaviPanels").AddComponent<UIPanelManager>();
		gui.mapDecoInfoController = Child(decoGui.transform, "Info").AddComponent<MapDecoInfoController>();
		gui.mapDecoInfoController.panel = gui.mapDecoInfoController.gameObject.AddComponent<UIInteractivePanel>();
		var list = gui.mapDecoListController = Child(listPanel.transform, "List").AddComponent<MapDecoListController>();
		list.list = Child(list.transform, "ScrollList").AddComponent<UIScrollList>();
		// A row: image, name, count, size, and the select button on the row's script.
		var row = Resources.CreatePrefab("DecoItem");
		row.AddComponent<UIListItemContainer>();
		Child(row.transform, "Img");
		Child(row.transform, "DecoNameText").AddComponent<SpriteText>();
		Child(row.transform, "DecoCountText").AddComponent<SpriteText>();
		Child(row.transform, "Size").AddComponent<PackedSprite>();
		var item = Child(row.transform, "MapDecoItemController").AddComponent<MapDecoItemController>();
		Button(row.transform, "SelectButton", item, "SelectButtonTap");
		list.listItem = row;
		gui.empty = Child(decoGui.transform, "Empty").transform;
		gui.naviBackButton = Child(decoGui.transform, "Back");
		gui.naviBackButton.AddComponent<Animation>();
		gui.naviDecoButton = Child(decoGui.transform, "Decorate");
		gui.naviDecoButton.AddComponent<Animation>();
		// The top menu's first start may turn quests on: its requests are answered before the test goes on.
		Host.Run(() => false, 0.6f);
		Host.Settle();
	}

	// DEC-1's entry: the top menu's Deco button, through the router.
	static Scene Enter()
	{
		var s = Open();
		OpenGui(s);
		s.top.decoButton.Tap();
		// Tiles returns -1 until the grid container exists, so a value above 0 means the grid was
		// built with at least one tile.
		Assert.True(Host.Run(() => Tiles(s) > 0));
		// The screen pointer is pinned to the centre so the camera and touch code see a fixed
		// position.
		ToughToMouseConverter.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		return s;
	}

	static void Close(Scene s)
	{
		Host.Server.ResetReplies();
		// Both static pointer positions are zeroed so the next test does not start with this
		// test's last finger.
		ToughToMouseConverter.mousePosition = ToughToMouseConverter.worldMousePosition = Vector3.zero;
		if (s.guiRoot != null) UnityEngine.Object.Destroy(s.guiRoot);
		// Clearing the inventory cache makes the next test's inventory fetch a request again
		// instead of a cached answer.
		GameModels.decoration.ClearAllCache();
		Host.Destroy(s.root);
	}

	static int Tiles(Scene s)
	{
		// The container name is spelled as the map code creates it. A missing container gives -1,
		// which tells "no grid" apart from an empty grid (0); the leaving test relies on that.
		var grid = s.map.map.Find("DecorationConteiner");
		return grid == null ? -1 : grid.childCount;
	}

	static Transform[] Rows(Scene s)
	{
		var list = s.gui.mapDecoListController.list;
		// Rows come back in list order, and each item is cast to Component to reach its transform.
		return Enumerable.Range(0, list.Count).Select(i => ((Component)list.GetItem(i)).transform).ToArray();
	}

	static void OpenInventory(Scene s, Func<bool> shown)
	{
		s.gui.DecorateButtonTap();
		Assert.True(Host.Run(shown));
		// Besides waiting for the list, this proves the tap sent an inventory request as its
		// latest call.
		Assert.Equal("decoration/inventory", Host.Methods().Last());
	}

	// A finger on the map at a world point, as the map's collider passes it to MapMaker.
	static void Touch(Scene s, Vector3 at)
	{
		ToughToMouseConverter.worldMousePosition = at;
		s.maker.OnMouseDown();
	}

	// Drags what is under the finger to a cell (the finger sits TOUCH_OFFSET_Y below what it holds) and lifts.
	static void DragTo(Scene s, int x, int y)
	{
		// The target is the cell's local 3D point, carried to world space through the map
		// transform and then shifted down by TOUCH_OFFSET_Y. For example, with an offset of 0.5
		// and a cell at world (3, 4, 0), the finger goes to (3, 3.5, 0), so the held decoration
		// ends up over the cell.
		ToughToMouseConverter.worldMousePosition = s.map.map.TransformPoint(MapUtil.IndexToPosition3D(x, y)) - new Vector3(0, s.deco.TOUCH_OFFSET_Y, 0);
		s.maker.OnMouseDrag();
		s.maker.OnMouseUp();
	}

	static MapDecorationComponent At(Scene s, int x, int y)
	{
		// Decorations are matched by the cell stored in their model, not by transform position;
		// null means nothing occupies that cell.
		return s.Area.decorations.FirstOrDefault(d => d.decoration.x == x && d.decoration.y == y);
	}

	static DecoNewPanel Panel(Transform deco)
	{
		return deco.GetComponentInChildren<DecoNewPanel>();
	}

	static string Sent(string method)
	{
		// Last throws when no request with this method was sent, so a missing request fails the
		// test right here.
		return Host.Server.Requests.Last(r => r.method == method).json;
	}

	[Fact]
	public void EnteringShowsTheGridAndTheInventoryGroupedByDecoration()
	{
		var s = Enter();
		try {
			// The grid is expected to have one tile per matrix cell marked LAND_DECOREATABLE.
			int land = s.Area.master_area.matrix.Cast<byte>().Count(v => v == (byte)AreaModel.MatrixType.LAND_DECOREATABLE);
			Assert.Equal(land, Tiles(s));
			Assert.True(s.gui.mapDecoInfoController.panel.IsShowing);
			Assert.Equal("NextButtonAnime", s.gui.naviDecoButton.GetComponent<Animation>().lastPlayed);
			// The default inventory reply yields two rows, because entries are grouped per
			// decoration with counts 2 and 1.
			OpenInventory(s, () => Rows(s).Length == 2);
			Assert.Equal("DecoPanel", s.gui.panels.CurrentPanelName);
			Assert.False(s.gui.empty.gameObject.active);
			var rows = Rows(s);
			Assert.Equal(new[] { "Flower Bed", "Fountain" }, rows.Select(r => r.Find("DecoNameText").GetComponent<SpriteText>().Text));
			Assert.Equal(new[] { "2", "1" }, rows.Select(r => r.Find("DecoCountText").GetComponent<SpriteText>().Text));
			// 1×1 shows the size sprite's state 0, 2×2 its state 1; the image is Images/Decorations/<decoration_id>.
			Assert.Equal(new[] { 0, 1 }, rows.Select(r => r.Find("Size").GetComponent<PackedSprite>().CurrentFrame));
			// Unity names an instantiated copy after its source with "(Clone)" appended, so each
			// name shows which image was loaded.
			Assert.Equal(new[] { "1(Clone)", "2(Clone)" }, rows.Select(r => r.Find("Img").Cast<Transform>().Single().name));
		} finally {
			Close(s);
		}
	}

	[Fact]
	public void AnEmptyInventoryShowsTheEmptyMarker()
	{
		var s = Enter();
		try {
			// The reply is set after Enter so the map load does not spend it before the inventory
			// request.
			Host.Server.SetReply("decoration/inventory", "{\"status\":\"ok\",\"user_decorations\":[]}");
			OpenInventory(s, () => s.gui.empty.gameObject.active);
			Assert.Empty(Rows(s));
		} finally {
			Close(s);
		}
	}

	// Picks the first row (Flower Bed ×2): its ghost appears on the map with the panel over it.
	static Transform PickFlowerBed(Scene s)
	{
		OpenInventory(s, () => Rows(s).Length == 2);
		int before = s.Decorations.childCount;
		Rows(s)[0].Find("SelectButton").GetComponent<UIButton>().Tap();
		// Picking adds exactly one child, the ghost, under Decorations and empties the list.
		Assert.True(Host.Run(() => s.Decorations.childCount == before + 1));
		Assert.Equal(0, s.gui.mapDecoListController.list.Count);
		// The ghost is the last child because it was added most recently.
		return s.Decorations.Cast<Transform>().Last();
	}

	[Fact]
	public void ChoosingAnItemAndAFreePlacePutsItThere()
	{
		var s = Enter();
		try {
			var ghost = PickFlowerBed(s);
			// Touching at the ghost's own position grabs it before the drag.
			Touch(s, ghost.position);
			DragTo(s, 12, 2);
			Assert.Equal(MapDecorationObjectMode.PLACE_ENABLE, ghost.GetComponent<MapDecorationComponent>().GetMode());
			Panel(ghost).decideButton.Tap();
			Assert.True(Host.Run(() => At(s, 12, 2) != null));
			string put = Sent("decoration/put");
			// Fields are checked as substrings, so their order in the JSON does not matter.
			foreach (var field in new[] { "\"user_decoration\":\"ud1\"", "\"continent\":99", "\"x\":12", "\"y\":2" }) Assert.Contains(field, put);
			var placed = At(s, 12, 2);
			// Deciding turns the ghost itself into the placed decoration rather than spawning a
			// new object.
			Assert.Same(ghost.gameObject, placed.gameObject);
			Assert.Equal(MapDecorationObjectMode.NORMAL, placed.GetMode());
			Assert.True(s.Area.decoMatrix[12, 2]);
			Assert.Null(Panel(ghost));
			// The second Flower Bed of the inventory comes up to be placed next.
			var next = s.Decorations.Cast<Transform>().Last();
			Assert.NotSame(ghost, next);
			Assert.NotNull(Panel(next));
		} finally {
			Close(s);
		}
	}

	[Fact]
	public void ATakenOrNonGridPlaceCantBeChosen()
	{
		var s = Enter();
		try {
			var ghost = PickFlowerBed(s);
			var mode = ghost.GetComponent<MapDecorationComponent>();
			// (14, 9) holds the placed decoration ud3; (8, 3) is a road.
			foreach (var cell in new[] { (14, 9), (8, 3) }) {
				Touch(s, ghost.position);
				DragTo(s, cell.Item1, cell.Item2);
				// The mode is checked before Decide, so the refusal is tied to the disabled
				// placement state.
				Assert.Equal(MapDecorationObjectMode.PLASE_DISABLE, mode.GetMode());
				Panel(ghost).decideButton.Tap();
				// Any request has 0.3 to appear before its absence is asserted.
				Host.Run(() => false, 0.3f);
				Assert.DoesNotContain("decoration/put", Host.Methods());
				Assert.NotNull(Panel(ghost));
			}
		} finally {
			Close(s);
		}
	}

	// Taps what lies under a world point on the map (a click: down and up at once, in place).
	static void Tap(Scene s, Vector3 at)
	{
		Touch(s, at);
		s.maker.OnMouseUp();
	}

	[Fact]
	public void APlacedDecorationCanBeMovedStashedOrDeleted()
	{
		// Two placed normal decorations (only ids above MapDecorationController.SPECIAL_DECO_INDEX can be picked up).
		Host.Start();
		// The default continent reply is edited by exact text. If ud3's entry differs from this
		// string, Replace changes nothing and the test fails once ud5 is looked up.
		Host.Server.SetReply("continent/get", Host.Server.GetReply("continent/get").Replace("{\"id\":\"ud3\",\"x\":14,\"y\":9,\"decoration_id\":1}",
			"{\"id\":\"ud3\",\"x\":14,\"y\":9,\"decoration_id\":4001},{\"id\":\"ud5\",\"x\":2,\"y\":16,\"decoration_id\":4001}"));
		var s = Enter();
		try {
			var ud3 = At(s, 14, 9);
			var ud5 = At(s, 2, 16);
			Tap(s, ud3.transform.position);
			Assert.NotNull(Panel(ud3.transform));
			Touch(s, ud3.transform.position);
			DragTo(s, 12, 2);
			Panel(ud3.transform).decideButton.Tap();
			Assert.True(Host.Run(() => ud3.decoration.x == 12));
			foreach (var field in new[] { "\"user_decoration\":\"ud3\"", "\"continent\":99", "\"x\":12", "\"y\":2" }) Assert.Contains(field, Sent("decoration/move"));
			Assert.Same(ud3, At(s, 12, 2));
			Assert.True(s.Area.decoMatrix[12, 2]);
			Assert.False(s.Area.decoMatrix[14, 9]);
			Assert.Null(Panel(ud3.transform));

			Tap(s, ud3.transform.position);
			Panel(ud3.transform).stashButton.Tap();
			// A destroyed Unity object compares equal to null, so this waits until the stash has
			// removed ud3.
			Assert.True(Host.Run(() => ud3 == null));
			Assert.Equal("{\"user_decoration\":\"ud3\"}", Sent("decoration/stash"));
			Assert.Null(At(s, 12, 2));
			Assert.False(s.Area.decoMatrix[12, 2]);

			// The panel's delete handler (its button stays hidden: the panel is put in NEW mode).
			Tap(s, ud5.transform.position);
			Panel(ud5.transform).OnClickedDelete();
			Assert.True(Host.Run(() => ud5 == null));
			Assert.Equal("{\"user_decoration\":\"ud5\"}", Sent("decoration/delete"));
			Assert.Null(At(s, 2, 16));
			// Deleting removes the decoration while the grid stays in place.
			Assert.True(Tiles(s) > 0);
		} finally {
			Close(s);
		}
	}

	[Fact]
	public void LeavingSavesRemovesTheGridClearsTheCacheAndBringsBackTheTopMenu()
	{
		var s = Enter();
		try {
			OpenInventory(s, () => Rows(s).Length == 2);
			// The top menu left when the mode was entered.
			Assert.True(Host.Run(() => s.top.decoButton.transform.localPosition.y == -135f));
			s.gui.BackButtonTap();
			Assert.True(Host.Run(() => Tiles(s) == -1 && s.top.decoButton.transform.localPosition.y == -98f));
			Assert.Null(GameModels.decoration.GetInventoryCache());
			Assert.Empty(Rows(s));
		} finally {
			Close(s);
		}
	}

	[Fact]
	public void ASpecialDecorationWonByAResultAppearsOnItsBase()
	{
		var s = Open();
		try {
			// Continent cell (16, 3) is converted to area coordinates and then to a local 3D
			// point. Single throws unless exactly one decoration sits at that point, so the base
			// must be unique.
			var spot = MapUtil.IndexToPosition3D(s.Area.ContinentPos2AreaPos(new Vector2(16, 3)));
			var decoBase = s.Decorations.Cast<Transform>().Single(t => t.localPosition == spot);
			// Id 101 is registered in Open as a 2×2 decoration.
			EventDispatcher.dispatchEvent("MapDecorationGet", 101);
			// The base is destroyed once the won decoration replaces it.
			Assert.True(Host.Run(() => decoBase == null));
			var won = At(s, 16, 3);
			Assert.Equal(101, won.decoration.decoration_id);
			Assert.Equal(spot, won.transform.localPosition);
			// The played list must include special_add, not merely end with it.
			Assert.Contains("special_add", won.GetComponent<Animation>().played);
		} finally {
			Close(s);
		}
	}
}
