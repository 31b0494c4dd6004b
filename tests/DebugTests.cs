// Jobs DBG-1 … DBG-13: the debug and test screens (OnGUI/GUILayout; the test clicks a button by its label).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DebugTests
{
	// A click on a button (or a text for the field) of an OnGUI screen, then frames until the server answered.
	static void Click(string label, string text = null)
	{
		// Text is queued before the click so the same frame's field can take it. Only one frame
		// runs here; callers wait for server replies themselves through Sent or Host.Run.
		if (text != null) Engine.QueueText(text);
		Engine.QueueClick(label);
		Engine.Frame();
	}

	/// <summary>
	/// Asserts that the method was sent, waiting through Host.Run if needed. It then decodes the
	/// body of the last such request; a missing body decodes the text "null".
	/// </summary>
	static Hashtable Sent(string method)
	{
		Assert.True(Host.Run(() => Host.Server.Requests.Any(r => r.method == method)), method + " not sent");
		return (Hashtable)JSON.JsonDecode(Host.Server.Requests.Last(r => r.method == method).json ?? "null");
	}

	/// <summary>
	/// Reads a public or private instance field by reflection. GetField gives null for an unknown
	/// name, so a wrong name throws NullReferenceException here.
	/// </summary>
	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
	}

	// Listens to one event while the test runs.
	sealed class Probe
	{
		/// <summary>
		/// Receives each value passed to On, which Keep.Listen registers by name with
		/// EventDispatcher.
		/// </summary>
		public readonly List<object> Got = new List<object>();
		public void On(object value) { Got.Add(value); }
	}

	// The world as the test found it: the user model (values and the contents of its tables), spots, scenes, replies.
	sealed class Keep : IDisposable
	{
		/// <summary>
		/// For each field of the user model, this keeps the reference and, for dictionaries and
		/// non-array lists, a copy of the contents. Tests change these tables in place, so
		/// restoring the reference alone would not be enough.
		/// </summary>
		readonly List<(FieldInfo f, object value, object[] items)> user = new List<(FieldInfo, object, object[])>();
		/// <summary>
		/// City level and opened flag per UserSpot object. Dispose writes them back onto the same
		/// objects.
		/// </summary>
		readonly Dictionary<SpotModel.UserSpot, (short, bool)> spots;
		/// <summary>
		/// Three flags, remaining count and cheer count per shipment. Dispose trims cheers back to
		/// that count.
		/// </summary>
		readonly Dictionary<ShippingModel.Shipping, (bool, bool, bool, int, int)> shippings;
		readonly string current, before, login, password;
		readonly int log;
		/// <summary>
		/// These initializers run before Host.Boot in the constructor, so they hold the values from
		/// before boot.
		/// </summary>
		readonly Vector2 zero = MapUtil.ZERO_POSITION;
		readonly float teaserTime = MapGlobalController.CurrentTime;
		readonly List<UserModel.User> teasers = MapGlobalController.Teasers;
		readonly ArrayList news;
		readonly List<(string evt, Probe probe)> probes = new List<(string, Probe)>();
		public readonly List<GameObject> Roots = new List<GameObject>();
		public readonly List<Action> Then = new List<Action>();
		public Keep()
		{
			Host.Boot();
			// Cleared after boot, so tests see only their own requests.
			Host.Server.ClearRequests();
			(current, before, log) = (SceneController.currentScene, SceneController.beforeScene, SceneController.SceneLog.Get().Count);
			(login, password, news) = (PlayerPrefs.GetString(AuthModel.KEY_LOGIN), PlayerPrefs.GetString(AuthModel.KEY_PASSWORD), new ArrayList(UpdateModel.LoadNotifications()));
			// Arrays are left out of the content copy since a fixed-size list can't be refilled
			// with Add.
			foreach (var f in typeof(UserDataModel).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) {
				var v = f.GetValue(GameModels.user);
				user.Add((f, v, v is IDictionary d ? Entries(d) : v is IList l && !(v is Array) ? l.Cast<object>().ToArray() : null));
			}
			spots = GameModels.user.UserSpots().Values.ToDictionary(s => s, s => (s.city_level, s.is_opened));
			shippings = GameModels.user.Shippings().Values.ToDictionary(s => s, s => (s.is_transferred, s.is_boosting, s.is_completed, s.user_vehicle.remaining, s.cheers.Count));
		}
		/// <summary>
		/// Copies each DictionaryEntry through the non-generic enumerator, so both keys and values
		/// are kept.
		/// </summary>
		static object[] Entries(IDictionary d)
		{
			var list = new List<object>();
			for (var e = d.GetEnumerator(); e.MoveNext();) list.Add(e.Entry);
			return list.ToArray();
		}
		/// <summary>
		/// The probe is remembered so Dispose can remove its listener; otherwise it would keep
		/// receiving events in later tests.
		/// </summary>
		public Probe Listen(string evt)
		{
			var p = new Probe();
			EventDispatcher.addEventListener(evt, p, "On");
			probes.Add((evt, p));
			return p;
		}
		public void Dispose()
		{
			// Replies still in flight are settled first, so none lands after the model is
			// restored.
			Host.Settle();
			foreach (var (evt, p) in probes) EventDispatcher.removeEventListener(evt, p, "On");
			// Extra cleanup registered by tests and by Harness runs before alerts close and roots
			// are destroyed.
			foreach (var a in Then) a();
			AlertController.GetInstance().CloseAllAlert();
			Host.Server.ResetReplies();
			foreach (var go in Roots) if (go) UnityEngine.Object.Destroy(go);
			// Unity destroys objects at the end of a frame, so this frame lets the roots actually
			// go before the model is put back.
			Engine.Frame();
			foreach (var (f, v, items) in user) {
				// Puts back the original reference, then refills that same dictionary or list with
				// the saved contents.
				f.SetValue(GameModels.user, v);
				if (v is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in items) d[e.Key] = e.Value; }
				else if (items != null) { var l = (IList)v; l.Clear(); foreach (var i in items) l.Add(i); }
			}
			foreach (var s in spots) (s.Key.city_level, s.Key.is_opened) = s.Value;
			foreach (var (s, (transferred, boosting, completed, remaining, cheers)) in shippings) {
				(s.is_transferred, s.is_boosting, s.is_completed, s.user_vehicle.remaining) = (transferred, boosting, completed, remaining);
				// This removes only the cheers added during the test, and assumes cheers only
				// grew. For example, 2 at the start and 3 now removes one item from index 2.
				s.cheers.RemoveRange(cheers, s.cheers.Count - cheers);
			}
			// A LOGOUT click deletes the stored log-in; this writes both keys back.
			PlayerPrefs.SetString(AuthModel.KEY_LOGIN, login); PlayerPrefs.SetString(AuthModel.KEY_PASSWORD, password);
			MapUtil.ZERO_POSITION = zero;
			MapGlobalController.CurrentTime = teaserTime; MapGlobalController.Teasers = teasers;
			UpdateModel.SaveNotifications(news);
			// Trims entries the test added to the scene log, back to the count at the start.
			var l2 = SceneController.SceneLog.Get();
			while (l2.Count > log) l2.RemoveAt(l2.Count - 1);
			SceneController.currentScene = current; SceneController.beforeScene = before;
		}
	}

	// What the map test scene holds: the harness (which adds its panels), beside the map when one is given.
	static MapSceneTest Harness(Keep k, bool withMap = true)
	{
		// With a map, the harness object is placed under the map scene's root, which Roots
		// destroys. Without one, the harness object itself is registered as a root.
		var go = new GameObject("MapSceneTest");
		if (withMap) {
			// The listener is attached before the map is built, so the wipe-ready event can't be
			// missed.
			var ready = k.Listen("MapWipeReadyEvent");
			var map = MapTests.MapScene();
			k.Roots.Add(map.transform.parent.gameObject);
			// The decoration panel, added enabled, puts the map in decoration mode, whose one-shot listener outlives the map.
			k.Then.Add(() => EventDispatcher.removeEventListener("DecorationMapEvent", map.GetComponent<MapDecorationController>(), "onDummyEvent"));
			Assert.True(Host.Run(() => ready.Got.Count > 0));
			// Reparented only after the map reported ready.
			go.transform.parent = map.transform.parent;
		}
		else k.Roots.Add(go);
		var harness = go.AddComponent<MapSceneTest>();
		// The panels wake enabled before the harness disables them: their calls (the decoration inventory among them) are answered before the test starts.
		Engine.Frame();
		// The wait is on decoration/inventory having been sent, and Settle then lets all replies
		// land.
		Assert.True(Host.Run(() => Host.Methods().Contains("decoration/inventory")) && Host.Settle());
		return harness;
	}

	[Fact]
	public void CheatOverlayFundsTheCompanyAddsAPartnerAndShowsTheLog()
	{
		using var k = new Keep();
		var user = GameModels.user;
		string host = GameServer.host;
		// The overlay stays only when the server host matches at its first frame; the next test
		// shows it destroyed otherwise. The host is therefore changed for that frame only and
		// restored in finally even if the frame throws.
		GameServer.host = "203.0.113.10";
		var cheat = new GameObject("DebugCheatUI").AddComponent<DebugCheatUI>();
		k.Roots.Add(cheat.gameObject);
		try { Engine.Frame(); } finally { GameServer.host = host; }
		Click("cheat");
		Assert.IsType<DebugCheatUI.MenuState>(cheat.state);
		Sent("user/stat");
		// The stat reply is applied to the overlay's state through Host.Run frames.
		Assert.True(Host.Run(() => (int)Field(cheat.state, "seconds_since_registration") == 86400));
		// Button labels include the current value, so the label is built from the model just
		// before the click.
		Click("Add 100 Coin : now " + user.Coin());
		Assert.Equal(100L, Convert.ToInt64(Sent("company/fund_coin")["amount"]));
		Assert.True(Host.Run(() => user.Coin() == 1600));
		Click("Add 100 Cash : now " + user.Cash());
		Assert.Equal(100L, Convert.ToInt64(Sent("company/fund_cash")["amount"]));
		Assert.True(Host.Run(() => user.Cash() == 150));
		Click("Fill Gas : now " + user.Gas());
		Sent("company/gas_replenish");
		Assert.True(Host.Run(() => user.Gas() == 50));
		Click("Add HelpTicket : now " + user.HelpTickets());
		Sent("company/add_help_tickets");
		Assert.True(Host.Run(() => user.HelpTickets() == 4));
		Click("master_update");
		// The master update names five data tables, in this order.
		Assert.Equal(new object[] { "decoration", "cargo", "vehicle", "gift", "spots" }, ((ArrayList)Sent("notify/master_update")["data"]).ToArray());

		Click("Add Partner");
		// The first click opens the partner input. This one queues "Carol" as the field text and
		// clicks the button whose label includes it.
		Click("Add Partner : Carol", "Carol");
		Assert.Equal("Carol", Sent("partner/find")["login"]);
		Assert.Equal("u3001", Sent("partner/add")["partner"]);
		Assert.True(Host.Run(() => (string)Field(cheat.state, "username") == "add success"));
		// Requests are cleared after the reply override, so the check below sees only the failed
		// attempt.
		Host.Server.SetReply("partner/find", "{\"status\":\"error\",\"error\":\"NoSuchUser\"}");
		Host.Server.ClearRequests();
		Click("Add Partner : nobody", "nobody");
		Assert.True(Host.Run(() => (string)Field(cheat.state, "username") == "[error] no such user .... "));
		Assert.DoesNotContain("partner/add", Host.Methods());

		Click("back");
		Click("Show Log");
		// With Show Log open, the overlay catches the next error log with its message and stack
		// trace. The stack names this test class.
		Debug.LogError("something broke");
		Assert.Equal("something broke", cheat.logStr);
		Assert.Contains("DebugTests", cheat.stackStr);
	}

	[Fact]
	public void CheatOverlayOnAnotherHostIsDestroyed()
	{
		Host.Boot();
		var cheat = new GameObject("DebugCheatUI").AddComponent<DebugCheatUI>();
		// Log lines are counted from here, so only this frame's errors are checked.
		int n = Engine.LogLines.Count;
		Engine.Frame();
		Assert.True(cheat == null);
		// Gone before the frame's OnGUI.
		Assert.DoesNotContain(Engine.LogLines.Skip(n), l => l.StartsWith("[Error]"));
	}

	[Fact]
	public void TestDebugPanelSendsItsCalls()
	{
		using var k = new Keep();
		var user = GameModels.user;
		var harness = Harness(k);
		Click("MENU");
		Click("DEBUG");
		Assert.True(harness.debugPanelGUI.enabled);
		// The extra frame lets the debug panel draw its buttons before the requests are cleared.
		Engine.Frame();
		Host.Server.ClearRequests();
		// One frame per click: the five calls are sent in click order, and the model values are
		// waited on below.
		foreach (var b in new[] { "fund_coin", "fund_cash", "gas_replenish", "vehicle/release", "add_help_tickets" }) Click(b);
		Assert.True(Host.Run(() => Host.Methods().Length == 5));
		Assert.Equal(new[] { "company/fund_coin", "company/fund_cash", "company/gas_replenish", "vehicle/release", "company/add_help_tickets" }, Host.Methods());
		Assert.Equal(100L, Convert.ToInt64(Sent("company/fund_cash")["amount"]));
		Assert.True(Host.Run(() => user.Coin() == 1600 && user.Cash() == 150 && user.Gas() == 50 && user.HelpTickets() == 4));
		Click("BACK");
		Assert.False(harness.debugPanelGUI.enabled);
		// Leaving the debug panel returns the harness to its default mode.
		Assert.Equal(MapSceneTest.TestGUISceneMode.DEFALUT, harness.currentScene);
	}

	[Fact]
	public void MapSceneTestShowsQuestsOpensTheContinentAndTheOfficeTest()
	{
		using var k = new Keep();
		// The map is made here and the harness has no map, so the harness object is a root of its
		// own. The OFFICE scene load then takes the map away.
		var map = MapTests.MapScene();
		k.Roots.Add(map.transform.parent.gameObject);
		var harness = Harness(k, false);
		var panels = new TestGUIDrawer[] { harness.questGUI, harness.requestGUI, harness.decorationGUI, harness.carringPanelGUI,
			harness.parkingPanelGUI, harness.debugPanelGUI, harness.newsPanelGUI, harness.spotPanalGUI };
		// Harness ran frames with the panels awake, and the harness then disabled all eight.
		Assert.All(panels, p => Assert.False(p.enabled));
		// Every panel reports back to the harness through its delegate field.
		Assert.Same(harness, panels[0].@delegate);
		Host.Server.ClearRequests();
		Click("SHOW Quest:True");
		Assert.Equal(99L, Convert.ToInt64(Sent("quest/available")["area"]));
		int loaded = Engine.LoadedScenes.Count;
		// Loading the office test scene destroys the map built above; Unity's null comparison
		// makes that check pass.
		Click("OFFICE");
		Assert.Equal(new[] { "OfficeTestScene" }, Engine.LoadedScenes.Skip(loaded));
		Assert.True(map == null);
		loaded = Engine.LoadedScenes.Count;
		// MAP leads, after some frames, to the continent scene, and the scene name "Continent" is
		// recorded.
		Click("MAP");
		Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(loaded).Contains("MapContinentScene")));
		Assert.Equal("Continent", SceneController.currentScene);
	}

	[Fact]
	public void TestQuestPicksATruckAndARouteAndClosesOnTheCreatedShipment()
	{
		using var k = new Keep();
		MapSceneTest harness;
		// Listening before Harness so no quest GUI event is missed.
		var gui = k.Listen("QuestGUISelectEvent");
		harness = Harness(k, false);
		// A QuestSelect map event switches the harness into quest mode and enables the quest GUI.
		EventDispatcher.dispatchEvent("MapShippingEvent", new Hashtable { { "type", "QuestSelect" }, { "value", "quest" } });
		Assert.True(harness.questGUI.enabled);
		Assert.Equal(MapSceneTest.TestGUISceneMode.QUEST, harness.currentScene);
		Sent("vehicle/available");
		// The vehicle list is drawn only after the vehicle/available reply has set _isLoaded.
		Assert.True(Host.Run(() => (bool)Field(harness.questGUI.state, "_isLoaded")));
		// Vehicle buttons are labelled with name and mileage.
		Click("name:Mini Truck  mileage:100");
		Click("ok");
		Assert.IsType<TestQuest.RouteSelectState>(harness.questGUI.state);
		// Confirming the truck dispatches a QuestGUISelectEvent whose value is the chosen vehicle.
		Assert.Equal("uv1", ((VehicleModel.Vehicle)((Hashtable)gui.Got.Last())["value"]).id);
		// The map's answers: the route found, then the shipment created (or not).
		EventDispatcher.dispatchEvent("QuestMapSelectEvent", new Hashtable { { "type", "RouteSelect" },
			{ "value", new Boo.Lang.Hash { { "distance", 16 }, { "count", 2 }, { "gas", 3 }, { "time", 1800 }, { "cargoes", new[] { 181, 182 } } } } });
		Click("ok");
		// Confirming the route dispatches true and waits in LoadingState for the map's answer.
		Assert.Equal(true, ((Hashtable)gui.Got.Last())["value"]);
		Assert.IsType<TestQuest.LoadingState>(harness.questGUI.state);
		EventDispatcher.dispatchEvent("QuestMapSelectEvent", new Hashtable { { "type", "RequestGet" }, { "value", new Hashtable { { "status", "error" } } } });
		// An error status only logs and leaves the panel open; the ok status then closes it.
		Assert.Contains("[Error] shipping/create error", Engine.LogLines);
		Assert.True(harness.questGUI.enabled);
		EventDispatcher.dispatchEvent("QuestMapSelectEvent", new Hashtable { { "type", "RequestGet" }, { "value", new Hashtable { { "status", "ok" } } } });
		Assert.False(harness.questGUI.enabled);
		Assert.Equal(MapSceneTest.TestGUISceneMode.DEFALUT, harness.currentScene);
	}

	[Fact]
	public void TestRequestListsTheInboxAndAcceptsAnOffer()
	{
		using var k = new Keep();
		var harness = Harness(k);
		Click("MENU");
		Host.Server.ClearRequests();
		Click("REQUEST");
		Sent("relay/inbox");
		Assert.True(Host.Run(() => Field(harness.requestGUI, "state") is TestRequest.AcceptListState));
		var offers = (List<RelayModel.Offer>)Field(Field(harness.requestGUI, "state"), "_offers");
		Assert.Equal("[Offer] id:ro1 user:Bobby exp:10 credit:3", offers.Single().ToString());
		// The accept button's label is "ASSEPT:" plus the offer's ToString.
		Click("ASSEPT:" + offers[0]);
		Assert.Equal("ro1", Sent("relay/accept")["offer"]);
	}

	[Fact]
	public void TestDecorationListsTheInventoryAndStartsAPlacement()
	{
		using var k = new Keep();
		var harness = Harness(k, false);
		// The listeners are attached after Harness, so its own decoration events are not counted.
		var deco = k.Listen("MapDecoEvent");
		var placing = k.Listen("DecorationGUIEvent");
		Click("MENU");
		Host.Server.ClearRequests();
		Click("DECO");
		// Opening the decoration GUI dispatches true on MapDecoEvent, and SAVE dispatches false,
		// as the last assertion shows.
		Assert.Equal(new object[] { true }, deco.Got);
		Sent("decoration/inventory");
		Assert.True(Host.Run(() => harness.decorationGUI.state is TestDecoration.ShowState));
		// ADD switches to ListState; its inventory is filled by the decoration/inventory reply.
		Click("ADD");
		var list = (TestDecoration.ListState)harness.decorationGUI.state;
		Assert.True(Host.Run(() => list.inventory != null));
		Assert.Equal(3, list.inventory.Count);
		// Clicking an item dispatches NewDeco with that same inventory object and moves to
		// EditState.
		Click(list.inventory[2].ToString());
		Assert.Equal("NewDeco", ((Hashtable)placing.Got.Single())["type"]);
		Assert.Same(list.inventory[2], ((Hashtable)placing.Got.Single())["value"]);
		Assert.IsType<TestDecoration.EditState>(harness.decorationGUI.state);
		Click("SAVE");
		Assert.Equal(new object[] { true, false }, deco.Got);
		Assert.False(harness.decorationGUI.enabled);
	}

	[Fact]
	public void TestCarryingPanelRetiresSpeedsUpAndCheersAShipment()
	{
		using var k = new Keep();
		var harness = Harness(k);
		var shipping = GameModels.user.Shippings()["s1"];
		// Each round reopens the panel for the same shipment and presses one action. Cheer and
		// boost leave the shipment in the model, and the abort, last, removes it.
		foreach (var (button, method) in new[] { ("CHEER", "shipping/cheer"), ("SPEED UP", "shipping/boost"), ("RETIRE", "shipping/abort") }) {
			EventDispatcher.dispatchEvent("MapCarryingEvent", new ArrayList { shipping });
			Assert.True(harness.carringPanelGUI.enabled);
			Assert.Equal(MapSceneTest.TestGUISceneMode.NONE, harness.currentScene);
			int lines = Engine.LogLines.Count;
			// The test buttons must not log "Not enable" errors while a shipment is shown.
			Click("test BOOST");
			Click("test CHEER");
			Assert.DoesNotContain(Engine.LogLines.Skip(lines), l => l.StartsWith("[Error] Not enable"));
			Click(button);
			Assert.Equal("s1", Sent(method)["shipping"]);
			Assert.True(Host.Run(() => !harness.carringPanelGUI.enabled));
			Assert.Equal(MapSceneTest.TestGUISceneMode.DEFALUT, harness.currentScene);
		}
		// Cash and the removed shipment reflect all three rounds together.
		Assert.Equal(49, GameModels.user.Cash());
		Assert.False(GameModels.user.Shippings().ContainsKey("s1"));
		// No shipment: the list, whose back button closes the panel.
		EventDispatcher.dispatchEvent("MapCarryingEvent", new ArrayList());
		// With an empty list, only the list view is shown. Its back button must close the panel
		// without logging any exception.
		int n = Engine.LogLines.Count;
		Click("back");
		Assert.False(harness.carringPanelGUI.enabled);
		Assert.DoesNotContain(Engine.LogLines.Skip(n), l => l.Contains("Exception"));
	}

	[Fact]
	public void TestParkingPanelClaimsAnArrivedShipmentAndARelay()
	{
		using var k = new Keep();
		var harness = Harness(k);
		var shipping = GameModels.user.Shippings()["s2"];
		var claimable = GameModels.user.ClaimableOffers()["r1"];
		var upgraded = k.Listen("MapSpotUpgradeEvent");
		try {
			// A spot click with a shipment and a relay opens the parking panel. TRANSPORT CLAIM
			// finishes the shipment.
			EventDispatcher.dispatchEvent("MapSpotClickEvent", new ArrayList { shipping, claimable });
			Assert.True(harness.parkingPanelGUI.enabled);
			Click("TRANSPORT CLAIM");
			Assert.Equal("s2", Sent("shipping/finish")["shipping"]);
			Assert.True(Host.Run(() => harness.parkingPanelGUI.state is TestParkingPanel.ResultState));
			Assert.Equal(1620, GameModels.user.Coin());
			Click("back");
			Assert.False(harness.parkingPanelGUI.enabled);
			// A relay claim that opens a spot and an area.
			Host.Server.SetReply("relay/finish", Host.Server.GetReply("relay/finish").Replace("\"open_spots\":[]", "\"open_spots\":[7]").Replace("\"open_areas\":[]", "\"open_areas\":[1]"));
			// The panel is reopened with only the relay, and the relay/finish reply edited above
			// opens spot 7 and area 1.
			EventDispatcher.dispatchEvent("MapSpotClickEvent", new ArrayList { claimable });
			int loaded = Engine.LoadedScenes.Count;
			Click("RLAY CLAIM");
			Assert.Equal("r1", Sent("relay/finish")["offer"]);
			Assert.True(Host.Run(() => harness.parkingPanelGUI.state is TestParkingPanel.ResultState));
			// The opened spot 7 comes out as one MapSpotUpgradeEvent, and the opened area leads to
			// a continent scene load.
			Assert.Equal(new object[] { 7 }, upgraded.Got);
			Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(loaded).Contains("MapContinentScene")));
		} finally {
			shipping.is_completed = false;
		}
	}

	[Fact]
	public void TestNewsPanelAcceptsARelayOfferAndDropsTheNews()
	{
		using var k = new Keep();
		var harness = Harness(k);
		var news = GameModels.user.Notifications();
		// The first relay offer among the news. Its button label is its list index, a colon and
		// its ToString.
		var offer = news.OfType<UpdateModel.RelayOffer>().First();
		int count = news.Count;
		Click("NEWS");
		Assert.True(harness.newsPanelGUI.enabled);
		Click(news.IndexOf(offer) + ":" + offer);
		Assert.Equal(offer.offer_id, Sent("relay/accept")["offer"]);
		// Accepting removes exactly that item from the news.
		Assert.Equal(count - 1, GameModels.user.Notifications().Count);
		Assert.DoesNotContain(offer, GameModels.user.Notifications());
	}

	[Fact]
	public void TestSpotPanelUnlocksAClosedSpotAndLevelsUpACity()
	{
		using var k = new Keep();
		var harness = Harness(k);
		var upgraded = k.Listen("MapSpotUpgradeEvent");
		// Replaces the model's UserSpot for the id with one at city level 1 and the given opened
		// flag, then builds the Spot from master data at a zero position.
		SpotModel.Spot Spot(int id, bool opened) {
			var us = GameModels.user.UserSpots()[id] = new SpotModel.UserSpot(new Hashtable { { "is_opened", opened }, { "city_level", 1 } });
			return SpotModel.Convert(id, GameModels.master.spots[id], us, Vector2.zero);
		}
		var closed = Spot(7, false);
		EventDispatcher.dispatchEvent("MapSpotDetailEvent", closed);
		Assert.True(harness.spotPanalGUI.enabled);
		// On a closed spot the panel offers UNLOCK, which opens it by cash.
		Click("UNLOCK");
		var open = Sent("spot/open");
		Assert.Equal((long)closed.id, Convert.ToInt64(open["spot"]));
		Assert.Equal("cash", open["by"]);
		Assert.True(Host.Run(() => upgraded.Got.Count == 1));
		// An opened city offers LEVEL_UP, sent as upgrade by cash.
		var city = Spot(2, true);
		EventDispatcher.dispatchEvent("MapSpotDetailEvent", city);
		Click("LEVEL_UP");
		Assert.Equal((long)city.id, Convert.ToInt64(Sent("spot/upgrade_by_cash")["spot"]));
		Assert.True(Host.Run(() => upgraded.Got.Count == 2));
		// One upgrade event per action, carrying the spot ids in click order.
		Assert.Equal(new object[] { closed.id, city.id }, upgraded.Got);
		Click("BACK");
		Assert.False(harness.spotPanalGUI.enabled);
	}

	[Fact]
	public void MapToOfficeTestOpensTheStoreLogsOutAndVisitsAPartnerMap()
	{
		using var k = new Keep();
		var office = new GameObject("OfficeSceneTest");
		k.Roots.Add(office);
		// Visiting a partner builds a partner map, which Dispose tears down.
		k.Then.Add(() => GameModels.partner.DestroyPartnerMap());
		office.AddComponent<MapToOfficeTest>();
		Engine.Frame();
		Click("open store test");
		Assert.Equal("market://search?q=pname:com.beltelio.android.gogocargo", Engine.OpenedUrls.Last());
		// Logout deletes the stored log-in; Keep writes it back on dispose.
		Click("LOGOUT");
		Assert.False(PlayerPrefs.HasKey(AuthModel.KEY_LOGIN));
		// The partner list asks for page 1 with up to 100 entries; its reply fills state.partners.
		Click("PARTNERS");
		var list = Sent("partner/list");
		Assert.Equal(100L, Convert.ToInt64(list["count"]));
		Assert.Equal(1L, Convert.ToInt64(list["page"]));
		var state = (MapToOfficeTest.PartnerState)office.GetComponent<MapToOfficeTest>().state;
		Assert.True(Host.Run(() => state.partners != null));
		int loaded = Engine.LoadedScenes.Count;
		// Picking a partner fetches that partner and their shipments, then loads the map scene,
		// which destroys the office test object.
		Click(state.partners[0].ToString());
		Assert.Equal("u2001", Sent("partner/get")["partner"]);
		Assert.Equal("u2001", Sent("shipping/list")["partner"]);
		Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(loaded).Contains("MapScene")));
		Assert.True(office == null);
		Assert.Equal("u2001", GameModels.partner_user.UserId());
	}

	// DBG-12 is started on its own: each run is a process of its own whose first scene holds only the design check screen.
	[Fact]
	public void DesignCheckStartedOnItsOwnLogsInLoadsTheSpotsAndBuildsAnAreaAtALevel()
	{
		foreach (var args in new[] { new[] { "BELTELIO MAP", "3" }, new[] { "AMERICA 1", "2" } }) {
			// Runs this test assembly itself as a separate process, through the dotnet host that
			// launched the tests when DOTNET_HOST_PATH is set.
			var start = new System.Diagnostics.ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true };
			foreach (var a in new[] { "exec", typeof(DebugTests).Assembly.Location }.Concat(args)) start.ArgumentList.Add(a);
			using var run = System.Diagnostics.Process.Start(start);
			// Output is read to its end before WaitForExit; waiting first could block once the
			// output pipe's buffer is full.
			var output = run.StandardOutput.ReadToEnd();
			run.WaitForExit();
			// On failure, the child's output, with its exception and log lines, becomes the
			// assertion message.
			Assert.True(run.ExitCode == 0, output);
		}
	}

	// The entry of that process (Tests.csproj generates none): an area button and a level.
	public static int Main(string[] args)
	{
		// The first argument is the area button label and the second the level. An exception is
		// printed to standard output and turned into exit code 1, which the parent test reads.
		try { DesignCheck(args[0], int.Parse(args[1])); return 0; }
		catch (Exception e) { Console.WriteLine(e + "\n" + string.Join("\n", Engine.LogLines)); return 1; }
	}

	static void DesignCheck(string area, int level)
	{
		Host.Start();
		var scene = new GameObject("MapDesignCheckScene");
		// The scene is built by hand: a camera tagged MainCamera, the Map with its MapMaker and
		// shield sprite, and the controller pointed at the map.
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.parent = scene.transform;
		var map = new GameObject("Map");
		map.transform.parent = scene.transform;
		map.AddComponent<MapMaker>().shield = new GameObject("Shield").AddComponent<SimpleSprite>();
		var check = scene.AddComponent<DesignCheckController>();
		check.map = map.transform;
		// On start the controller logs in by itself. The check waits for init and then settles.
		Assert.True(Host.Run(() => Host.Methods().Contains("init")) && Host.Settle());
		Assert.Equal("test_user", Sent("auth/login")["login"]);
		// From the log-in on, exactly these three calls are made, in this order.
		Assert.Equal(new[] { "auth/login", "spot/list", "init" }, Host.Methods().SkipWhile(m => m != "auth/login"));
		Assert.DoesNotContain(Engine.LogLines, l => l.Contains("Exception"));
		Click(area);
		// "BELTELIO MAP" is continent 99, which uses the 20x20 origin; any other label here is
		// continent 1, which uses the 30x30 origin.
		var continent = area == "BELTELIO MAP" ? 99 : 1;
		Assert.Equal(continent, Convert.ToInt32(Sent("continent/get")["continent"]));
		Assert.Equal(continent == 99 ? MapUtil.ZERO_POSITION_20x20 : MapUtil.ZERO_POSITION_30x30, MapUtil.ZERO_POSITION);
		Assert.Equal(DesignCheckController.DesignCheckControllerMode.SELECT_LEVEL, check.currentMode);
		// Every master spot must have its user spot before a level is picked.
		Assert.True(Host.Run(() => GameModels.user.UserSpots().Count == GameModels.master.spots.Count));
		// Children already under the map are counted, so only the spot bodies the level adds are
		// compared below.
		int tiles = map.transform.childCount;
		Click("LEVEL " + level);
		Assert.Equal(DesignCheckController.DesignCheckControllerMode.CHECK, check.currentMode);
		Assert.Equal(GameModels.master.spots.Count, map.transform.childCount - tiles);
		// The area's spots, from the data under dummyapi, stand where the data puts them, cities at the level picked.
		var origin = ((ArrayList)check.data["origin_loc"]).Cast<object>().Select(Convert.ToSingle).ToArray();
		// For example, a spot at x 12, y 7 with origin (10, 5) must stand at IndexToPosition3D of
		// (2, 2). Spot bodies are found under the map by id, an underscore and the master name.
		var spots = (Hashtable)check.data["spots"];
		Assert.NotEmpty(spots.Keys);
		foreach (DictionaryEntry e in spots) {
			var id = int.Parse((string)e.Key);
			var xy = (Hashtable)e.Value;
			var body = map.transform.Find(id + "_" + GameModels.master.spots[id].name);
			Assert.Equal(GameModels.master.spots[id].area, (short)continent);
			Assert.Equal(MapUtil.IndexToPosition3D(new Vector2(Convert.ToSingle(xy["x"]) - origin[0], Convert.ToSingle(xy["y"]) - origin[1])), body.localPosition);
			var spot = body.GetComponent<SpotComponent>().spot;
			// Cities take the level picked; every other spot type is level 0.
			Assert.Equal(spot.type == SpotModel.Type.CITY ? level : 0, spot.city_level);
		}
		int loaded = Engine.LoadedScenes.Count;
		// BACK reloads the design check scene.
		Click("BACK");
		Assert.Equal(new[] { "MapDesignCheckScene" }, Engine.LoadedScenes.Skip(loaded));
	}

	[Fact]
	public void VisualTestScenesSwitchModesAndLoadTheirScenes()
	{
		using var k = new Keep();
		var scene = new GameObject("MapDecorationSceneTest");
		k.Roots.Add(scene);
		var test = scene.AddComponent<MapDecorationSceneTest>();
		// Three decorations under the test scene; the Disable, Enable and Normal buttons set the
		// mode of all of them at once.
		var decos = new[] { "A", "B", "C" }.Select(n => new GameObject(n).AddComponent<MapDecorationComponent>()).ToArray();
		foreach (var d in decos) d.transform.parent = scene.transform;
		(test.objA, test.objB, test.objC) = (decos[0], decos[1], decos[2]);
		Engine.Frame();
		Click("Disable");
		Assert.All(decos, d => Assert.Equal(MapDecorationObjectMode.PLASE_DISABLE, d.GetMode()));
		Click("Enable");
		Assert.All(decos, d => Assert.Equal(MapDecorationObjectMode.PLACE_ENABLE, d.GetMode()));
		Click("Normal");
		Assert.All(decos, d => Assert.Equal(MapDecorationObjectMode.NORMAL, d.GetMode()));
		var moves = new GameObject("MoveCheckScenes");
		k.Roots.Add(moves);
		moves.AddComponent<MoveCheckScenes>();
		Engine.Frame();
		int loaded = Engine.LoadedScenes.Count;
		// One frame per click, so the three make scenes load in click order.
		foreach (var b in new[] { "deco", "vehicle", "spot" }) Click(b);
		Assert.Equal(new[] { "DecorationMakeScene", "VehicleMakeScene", "SpotMakeScene" }, Engine.LoadedScenes.Skip(loaded));
		// The truck animation preview: at the clip's end (its OnFinish event) the next vehicle replaces the shown one.
		var preview = new GameObject("TestShippingAnimation").AddComponent<TestShippingAnimation>();
		k.Roots.Add(preview.gameObject);
		// The prefab carries an Animation, the controller and a "Vehicles" container for the shown
		// vehicle.
		var prefab = Resources.CreatePrefab("ShippingAnimation");
		prefab.AddComponent<Animation>();
		preview.prefab = prefab.AddComponent<ShippingAnimationController>();
		preview.prefab.vehileContainer = Scenes.Make(prefab.transform, "Vehicles").transform;
		Engine.Frame();
		// Clicking "1" instantiates the prefab. The clone is registered in Roots so Dispose
		// destroys it.
		Click("1");
		var shown = GameObject.Find("ShippingAnimation(Clone)").GetComponent<ShippingAnimationController>();
		k.Roots.Add(shown.gameObject);
		Engine.Frame();
		Assert.Equal(1, shown.vehileContainer.childCount);
		shown.OnFinish();
		Engine.Frame();
		// Still one child after OnFinish: the next vehicle replaces the shown one instead of being
		// added beside it.
		Assert.Equal(1, shown.vehileContainer.childCount);
	}
}
