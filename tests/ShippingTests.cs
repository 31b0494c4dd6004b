// Jobs SHP-1 … SHP-10: quests on the map, the create flow, shipments in transit, work in progress, retire,
// speed up, results, shares and the map's pushes; the shipping and results routes of MapGUIController.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scenes;

/// <summary>
/// Exercises the map GUI's shipping and results flows with xUnit: each test builds the controllers
/// it needs in code, drives them through button taps, dispatched events, map taps and server
/// pushes, and checks the shown panels, alerts, sent requests and the user model. xUnit makes a new
/// instance per test, so the constructor snapshots the user's counters, shipments and quests before
/// every test and Dispose settles pending work, destroys the roots and writes the snapshot back,
/// leaving tests free to spend, finish or retire shipments. Gui builds the router with its top,
/// work-in-progress, transporting and results controllers; MapScene, QuestsOn and QuestPicked add
/// the map and the create flow on top, each step waiting on Host.Run before the next tap. A Probe
/// listens to the map's top, spot-upgrade and decoration events so tests can check what was
/// announced last.
/// </summary>
public class ShippingTests : IDisposable
{
	/// <summary>
	/// Every object made through Root, plus the map scene's parent from MapScene; Dispose destroys
	/// them all.
	/// </summary>
	readonly List<GameObject> roots = new List<GameObject>();
	/// <summary>
	/// Snapshot of the user's counters taken in the constructor and written back in Dispose, so a
	/// test that spends cash or gas or gains coin and levels leaves no trace on the next one.
	/// </summary>
	readonly int coin, cash, gas, exp, level, credit, tickets, nextExp, currExp, maxGas;
	/// <summary>
	/// A new dictionary holding the same Shipping objects, not copies of them, which is why their
	/// mutable fields are saved separately in flags, remaining and cheers.
	/// </summary>
	readonly Dictionary<string, ShippingModel.Shipping> shippings;
	/// <summary>
	/// Per shipment id, in this order: index 0 is_transferred, 1 is_boosting, 2 is_completed;
	/// Dispose reads them back by the same indexes.
	/// </summary>
	readonly Dictionary<string, bool[]> flags;
	/// <summary>
	/// Per shipment id, the vehicle's remaining value and the length of its cheers list; Dispose
	/// trims each cheers list back to that length.
	/// </summary>
	readonly Dictionary<string, int> remaining, cheers;
	readonly List<QuestModel.Quest> available;
	readonly Probe probe;
	/// <summary>
	/// Field initialisers run before the constructor body, so these hold the teaser state from
	/// before the constructor clears it.
	/// </summary>
	readonly float teaserTime = MapGlobalController.CurrentTime;
	readonly List<UserModel.User> teasers = MapGlobalController.Teasers;
	/// <summary>
	/// Events the probe hears for a whole test; MapScene adds MapWipeReadyEvent only while it waits
	/// for the map.
	/// </summary>
	static readonly string[] heard = { "MapTopEvent", "MapSpotUpgradeEvent", "MapDecorationGet" };

	public ShippingTests()
	{
		// Boot comes first: the snapshot below reads GameModels.user, which has to be loaded by
		// then.
		Host.Boot();
		var u = GameModels.user;
		coin = u.Coin(); cash = u.Cash(); gas = u.Gas(); exp = u.Exp(); level = u.Level(); credit = u.Credit(); tickets = u.HelpTickets();
		nextExp = u.NextLevelExp(); currExp = u.CurrLevelExp(); maxGas = u.MaxGas();
		shippings = new Dictionary<string, ShippingModel.Shipping>(u.Shippings());
		flags = shippings.ToDictionary(p => p.Key, p => new[] { p.Value.is_transferred, p.Value.is_boosting, p.Value.is_completed });
		remaining = shippings.ToDictionary(p => p.Key, p => p.Value.user_vehicle.remaining);
		cheers = shippings.ToDictionary(p => p.Key, p => p.Value.cheers.Count);
		available = u.AvailableQuests();
		// Root makes its object inactive, so the probe's object is switched on here once the
		// component is on it.
		probe = Root("Probe").AddComponent<Probe>();
		probe.gameObject.active = true;
		// Each event is routed to the probe's method named "On", which appends what it receives to
		// probe.seen.
		foreach (var e in heard) EventDispatcher.addEventListener(e, probe, "On");
		// No walking users on the map: they would stand in the way of the taps.
		MapGlobalController.CurrentTime = Time.time;
		MapGlobalController.Teasers = new List<UserModel.User>();
		// Clearing here means Sent and Methods in a test see only the requests that test caused.
		Host.Server.ClearRequests();
	}

	public void Dispose()
	{
		// Pending work is settled before the listeners are removed and objects destroyed, so late
		// replies still find what they update.
		Host.Settle();
		foreach (var e in heard) EventDispatcher.removeEventListener(e, probe, "On");
		// The bool test on a Unity object is false once it has been destroyed, so roots a test
		// already destroyed are skipped.
		foreach (var go in roots) if (go) UnityEngine.Object.Destroy(go);
		// Unity carries out Destroy at the end of a frame, so one frame is run before the model is
		// restored.
		Engine.Frame();
		// Drops every SetReply a test made, so the next test starts with the server's default
		// answers.
		Host.Server.ResetReplies();
		AlertController.GetInstance().CloseAllAlert();
		MapGlobalController.CurrentTime = teaserTime; MapGlobalController.Teasers = teasers;
		var u = GameModels.user;
		u.Coin(coin); u.Cash(cash); u.Gas(gas); u.Exp(exp); u.Level(level); u.Credit(credit); u.HelpTickets(tickets);
		u.NextLevelExp(nextExp); u.CurrLevelExp(currExp); u.MaxGas(maxGas);
		// Shipments that a test removed, such as s1 after a retire or s2 after a finish, are still
		// in the saved dictionary and get their flags reset here too.
		foreach (var p in flags) { var s = shippings[p.Key]; s.is_transferred = p.Value[0]; s.is_boosting = p.Value[1]; s.is_completed = p.Value[2]; s.user_vehicle.remaining = remaining[p.Key];
			// RemoveRange from the saved count drops every cheer added after the snapshot; with no
			// new cheers the count is zero and nothing is removed.
			s.cheers.RemoveRange(cheers[p.Key], s.cheers.Count - cheers[p.Key]); }
		// A fresh dictionary built from the snapshot, so removed shipments come back and the model
		// never holds the snapshot itself.
		u.Shippings(new Dictionary<string, ShippingModel.Shipping>(shippings));
		u.AvailableQuests(available);
	}

	/// <summary>
	/// The new object starts inactive, so components added under it do not wake until the test has
	/// wired their fields and switches it on.
	/// </summary>
	GameObject Root(string name)
	{
		var go = new GameObject(name);
		go.active = false;
		roots.Add(go);
		return go;
	}

	/// <summary>
	/// Builds a list controller named and typed after T, gives it a scroll list child and the row
	/// template, then fills it; names take the "name:Component" form used throughout.
	/// </summary>
	static T List<T>(Transform parent, GameObject row) where T : BaseList
	{
		var l = Make<T>(parent, typeof(T).Name + ":" + typeof(T).Name);
		l.list = Make<UIScrollList>(l.transform, "List:UIScrollList");
		l.listItem = row;
		return Fill(l);
	}

	/// <summary>
	/// A quest row with the parts the item controller reads: icon, time, done and finish texts,
	/// type text and status icon.
	/// </summary>
	static GameObject QuestRow(Transform t) { return Row(t, "QuestRow", "Icon:PackedSprite", "IconTrack", "TimeLabel", "TimeText:SpriteText", "DoneText:SpriteText",
		"FinishText:SpriteText", "FinishedBack", "QuestTypeText:SpriteText", "StatusIcon:PackedSprite", "MapListQuestItemController:MapListQuestItemController"); }
	static GameObject RelayRow(Transform t) { return Row(t, "RelayRow", "Icon:PackedSprite", "PartnerIcon", "TimeIcon", "TimeText:SpriteText",
		"FinishText:SpriteText", "FinishedBack", "QuestTypeText:SpriteText", "StatusIcon:PackedSprite", "MapListPartnerQuestItemController:MapListPartnerQuestItemController"); }
	/// <summary>
	/// The row's cargo controller is filled on the template itself, so rows copied from it carry a
	/// filled controller.
	/// </summary>
	static GameObject CargoRow(Transform t)
	{
		var row = Row(t, "CargoRow", "DetailCargoItemController:DetailCargoItemController");
		Fill(row.transform.Find("DetailCargoItemController").GetComponent<DetailCargoItemController>());
		return row;
	}
	static GameObject CheerRow(Transform t) { return Row(t, "CheerRow", "ImageBox", "NameText:SpriteText", "DetailCheerItemController:DetailCheerItemController"); }

	/// <summary>
	/// A filled target-quest panel whose mapQuestChara is left null.
	/// </summary>
	static TargetQuestController Target(Transform parent)
	{
		var q = Fill(Make<TargetQuestController>(parent, "TargetQuest:TargetQuestController"));
		q.mapQuestChara = null;
		return q;
	}

	// What MapGUIScene holds for the map top, the shipments in transit, the work in progress and the results, joined by the router.
	MapGUIController Gui()
	{
		// Root makes this object inactive, so no controller below wakes until it is switched on
		// after all fields are set.
		var t = Root("TestMapGUI").transform;
		var r = t.gameObject.AddComponent<MapGUIController>();
		r.mapTopController = Fill(Make<MapTopController>(t, "Top:MapTopController"));
		// One detail alert is shared by the work-in-progress and transporting controllers.
		var detailAlert = Make<MapDetailAlertController>(t, "DetailAlert:MapDetailAlertController");

		var w = r.mapWIPController = Make<MapWIPController>(t, "WIP:MapWIPController");
		w.panels = Panels(w.transform, "Panels", "MapListPanel", "MapDetailPanel");
		w.naviPanels = Panels(w.transform, "NaviPanels", "NaviListPanel", "NaviDetailPanel");
		w.mapDetailAlertController = detailAlert;
		w.mapWIPAlertController = Make<MapWIPAlertController>(w.transform, "WIPAlert:MapWIPAlertController");
		w.targetQuestController = Target(w.transform);
		w.mapListWIPController = List<MapListWIPController>(w.transform, QuestRow(w.transform));
		w.mapListWIPController.relayListItem = RelayRow(w.transform);
		w.cargoListWIPController = List<CargoListWIPController>(w.transform, CargoRow(w.transform));
		w.cheerListWIPController = List<CheerListWIPController>(w.transform, CheerRow(w.transform));

		var m = r.mapTransportingController = Make<MapTransportingController>(t, "Transporting:MapTransportingController");
		m.panels = Panels(m.transform, "Panels", "MapListPanel", "MapDetailPanel");
		m.naviPanels = Panels(m.transform, "NaviPanels", "NaviListPanel", "NaviDetailPanel");
		m.mapDetailAlertController = detailAlert;
		m.targetQuestController = Target(m.transform);
		m.mapListTransportingController = List<MapListTransportingController>(m.transform, QuestRow(m.transform));
		m.cargoListTransportingController = List<CargoListTransportingController>(m.transform, CargoRow(m.transform));
		m.cheerListTransportingController = List<CheerListTransportingController>(m.transform, CheerRow(m.transform));

		var s = r.mapResultsController = Make<MapResultsController>(t, "Results:MapResultsController");
		// The results panel set includes the nested path MapResultPanel/GameObject, which the next
		// lines look up and fill with the parts of the result page.
		s.panels = Panels(s.transform, "Panels", "MapListPanel", "MapResultPanel", "MapResultPanel/GameObject", "ClearPanel");
		var result = s.panels.transform.Find("MapResultPanel/GameObject");
		foreach (var part in new[] { "ResultPic:PackedSprite", "ResultStamp:PackedSprite", "TargetQuest", "QuestChara:PackedSprite", "ItemGet",
			"CoinIcon", "ExpIcon", "CoinText:SpriteText", "ExpText:SpriteText" }) Make(result, part);
		s.naviPanels = Panels(s.transform, "NaviPanels", "NaviListPanel", "NaviResultPanel", "ButtonPanel");
		s.targetQuestController = Target(s.transform);
		s.mapListResultsController = List<MapListResultsController>(s.transform, QuestRow(s.transform));
		s.mapListResultsController.relayListItem = RelayRow(s.transform);
		s.listItemGetController = List<ListItemGetController>(s.transform, Row(s.transform, "ItemRow", "ItemImg:PackedSprite", "NameText:SpriteText"));
		var clear = s.clearController = Make<ClearController>(s.transform, "Clear:ClearController");
		// Five clear panels, each with an Anime child, one for each bonus step the results can
		// show.
		clear.panels = Panels(clear.transform, "ClearPanels", "TitlePanel", "SpotAreaPanel", "SpecialDecoPanel", "LevelUpPanel", "VehiclePanel");
		foreach (var p in new[] { "Title", "SpotArea", "SpecialDeco", "LevelUp", "Vehicle" }) {
			var panel = clear.panels.transform.Find(p + "Panel");
			Make(panel, "Anime");
			// The field name comes from the panel name with its first letter lowered: "SpotArea"
			// gives spotAreaPanel, "LevelUp" gives levelUpPanel.
			typeof(ClearController).GetField(char.ToLower(p[0]) + p.Substring(1) + "Panel").SetValue(clear, panel.gameObject.AddComponent<UIPanel>());
		}
		clear.clear = Make(clear.transform, "ClearWindow:UIInteractivePanel");
		// The clear controller is filled only after its panels and window exist, and the results
		// controller last of all, after every child is in place.
		Fill(clear);
		s.mapResultsAlertController = Make<MapResultsAlertController>(s.transform, "ResultsAlert:MapResultsAlertController");
		Fill(s);
		// Switching the root on wakes all controllers at once; the frame after it lets their start
		// code run before the router is returned.
		t.gameObject.active = true;
		Engine.Frame();
		return r;
	}

	[Fact]
	public void WorkInProgressListsEachShipmentAndRelayAndARowLeadsToItsDetail()
	{
		var r = Gui();
		var w = r.mapWIPController;
		// The top's work-in-progress button opens the list; its rows appear only once the data is
		// loaded, hence the wait.
		r.mapTopController.WIPButtonTap();
		var rows = w.mapListWIPController.list;
		Assert.True(Host.Run(() => rows.Count == 3));
		Assert.Equal("MapListPanel", w.panels.CurrentPanelName);
		// Three rows: the partner relay first, then the two own shipments.
		Assert.Equal(new[] { "PARTNER QUEST", "QUEST", "QUEST" }, Enumerable.Range(0, 3).Select(i => Text(rows, i, "QuestTypeText")));
		// The two own shipments may come in either order, so s1 is found among rows 1 and 2 by its
		// id rather than by position.
		var s1 = Enumerable.Range(1, 2).Select(i => Item(rows, i).GetComponentInChildren<MapListQuestItemController>()).Single(c => c.itemData.id == "s1");
		// The time label shows s1's remaining time in whole seconds, formatted the same way as
		// TimeUtil.SecondsToString formats it.
		Assert.Equal(TimeUtil.SecondsToString((int)s1.itemData.GetLastTime()), s1.transform.parent.Find("TimeText").GetComponent<SpriteText>().Text);

		s1.SelectButtonTap();
		Assert.Equal("MapDetailPanel", w.panels.CurrentPanelName);
		// The detail fills its quest number and cargo list after the tap, so both are awaited
		// together.
		Assert.True(Host.Run(() => w.targetQuestController.questNoText.Text == "No.2" && w.cargoListWIPController.list.Count == 1));
		Assert.Equal("Wheat for Fishport", w.targetQuestController.questText.Text);
		Assert.Equal("0/5", w.targetQuestController.cargo1Text.Text);
		Assert.Equal("x3", Item(w.cargoListWIPController.list, 0).GetComponentInChildren<DetailCargoItemController>().countText.Text);
		// The first cheer row shows the name of the one user who cheered s1.
		Assert.Equal("Alice", Text(w.cheerListWIPController.list, 0, "NameText"));
	}

	/// <summary>
	/// Shortcut to the alert singleton whose Yes, No and OK taps the tests press.
	/// </summary>
	static AlertController Alerts { get { return AlertController.GetInstance(); } }

	// A tap on the own truck (s1, cheered once) on the map; the detail is up once its lists are filled.
	static void Carrying(MapGUIController r, ShippingModel.Shipping s1)
	{
		// A list of one shipment opens that shipment's detail directly; waiting on the cheer list
		// makes sure the detail is filled before the caller taps on.
		EventDispatcher.dispatchEvent("MapCarryingEvent", new ArrayList { s1 });
		Assert.True(Host.Run(() => r.mapTransportingController.cheerListTransportingController.list.Count == 1));
	}

	[Fact]
	public void TappingAnOwnTruckShowsItsShipmentAndSeveralShowTheListFirst()
	{
		var r = Gui();
		var m = r.mapTransportingController;
		var u = GameModels.user.Shippings();
		EventDispatcher.dispatchEvent("MapCarryingEvent", new ArrayList { u["s1"] });
		// One shipment in the event: straight to the detail without the list.
		Assert.Equal("MapDetailPanel", m.panels.CurrentPanelName);
		Assert.True(Host.Run(() => m.targetQuestController.questNoText.Text == "No.2" && m.cheerListTransportingController.list.Count == 1));
		Assert.Equal("Wheat for Fishport", m.targetQuestController.questText.Text);
		Assert.Equal("0/5", m.targetQuestController.cargo1Text.Text);
		Assert.True(Host.Run(() => m.cargoListTransportingController.list.Count == 1));
		Assert.Equal("x3", Item(m.cargoListTransportingController.list, 0).GetComponentInChildren<DetailCargoItemController>().countText.Text);
		Assert.Equal("Alice", Text(m.cheerListTransportingController.list, 0, "NameText"));
		m.BackToList();
		// Back from a detail reached directly closes the whole transporting view, and the map top
		// is told TRANSPORTING.
		Assert.Null(m.panels.CurrentPanelName);
		Assert.Equal("TRANSPORTING", probe.seen.Last());

		// Two shipments in the event: the list comes first, and a row leads to the detail.
		EventDispatcher.dispatchEvent("MapCarryingEvent", new ArrayList { u["s1"], u["s2"] });
		Assert.Equal("MapListPanel", m.panels.CurrentPanelName);
		Assert.True(Host.Run(() => m.mapListTransportingController.list.Count == 2));
		Item(m.mapListTransportingController.list, 1).GetComponentInChildren<MapListQuestItemController>().SelectButtonTap();
		Assert.Equal("MapDetailPanel", m.panels.CurrentPanelName);
		// An arrived shipment can't be retired or sped up.
		Make<MapDetailController>(m.transform, "Detail:MapDetailController").RetireButtonTap();
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W93), AlertMessage());
	}

	[Fact]
	public void RetireAbortsAfterTheCautionAndShowsTheRetireResult()
	{
		var r = Gui();
		var s = r.mapResultsController;
		var s1 = GameModels.user.Shippings()["s1"];
		Carrying(r, s1);
		// Retire first asks with a caution; only Yes sends shipping/abort.
		Make<MapDetailController>(r.transform, "Detail:MapDetailController").RetireButtonTap();
		Assert.Equal("Caution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W5), AlertMessage());
		Alerts.YesButtonTap();
		Assert.True(Host.Run(() => s.panels.CurrentPanelName == "MapResultPanel"));
		Assert.Equal("s1", Sent("shipping/abort")["shipping"]);
		// The aborted shipment is gone from the user model by the time the result panel is up.
		Assert.False(GameModels.user.Shippings().ContainsKey("s1"));
		var result = s.panels.transform.Find("MapResultPanel/GameObject");
		Assert.Equal("Retire", result.Find("ResultPic").GetComponent<PackedSprite>().CurrentAnim);
		Assert.Equal("Bad", result.Find("ResultStamp").GetComponent<PackedSprite>().CurrentAnim);
		// A retire earns nothing: both reward texts read +0.
		Assert.Equal("+0 +0", result.Find("CoinText").GetComponent<SpriteText>().Text + " " + result.Find("ExpText").GetComponent<SpriteText>().Text);
		Assert.Null(r.mapTransportingController.panels.CurrentPanelName);
		// One shield tap closes the results; the map top is then told RESULTS.
		s.ShieldButtonTap();
		Assert.Null(s.panels.CurrentPanelName);
		Assert.Equal("RESULTS", probe.seen.Last());
	}

	[Fact]
	public void BrokenTruckShowsItsAlertBeforeTheResult()
	{
		var r = Gui();
		var s = r.mapResultsController;
		var s1 = GameModels.user.Shippings()["s1"];
		// With no remaining left on its vehicle, the retire reports the broken truck before the
		// result.
		s1.user_vehicle.remaining = 0;
		Carrying(r, s1);
		Make<MapDetailController>(r.transform, "Detail:MapDetailController").RetireButtonTap();
		Alerts.YesButtonTap();
		Assert.True(Host.Run(() => Host.TopAlert() != null && (string)Host.TopAlert()["type"] == "VehicleBrokenError"));
		Assert.Equal(Word(WordManager.W97), AlertMessage());
		// The result panel waits behind the broken-truck alert and opens only on its OK.
		Assert.Null(s.panels.CurrentPanelName);
		Alerts.OkButtonTap();
		Assert.Equal("MapResultPanel", s.panels.CurrentPanelName);
		Assert.Equal("Retire", s.panels.transform.Find("MapResultPanel/GameObject/ResultPic").GetComponent<PackedSprite>().CurrentAnim);
	}

	[Fact]
	public void SpeedUpBoostsAfterTheCashCautionAndShortCashOpensTheCashError()
	{
		var r = Gui();
		var m = r.mapTransportingController;
		var s1 = GameModels.user.Shippings()["s1"];
		Carrying(r, s1);
		var detail = Make<MapDetailController>(r.transform, "Detail:MapDetailController");
		// With no cash the caution still opens; the shortage is found only on Yes.
		GameModels.user.Cash(0);
		detail.SpeedupButtonTap();
		Assert.Equal("CashCaution", Host.TopAlert()["type"]);
		var data = (Hashtable)Host.TopAlert()["data"];
		Assert.Equal(Word(WordManager.W4), data["message"]);
		// The caution's price is the remaining time in hours rounded up: 3601 seconds left would
		// cost 2.
		Assert.Equal(DateUtil.ToHours((int)s1.GetLastTime(), "ceil"), data["cash"]);
		Alerts.YesButtonTap();
		Assert.Equal("CashError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W28), AlertMessage());
		// No on the cash error closes it with nothing left open.
		Alerts.NoButtonTap();
		Assert.Null(Host.TopAlert());

		GameModels.user.Cash(50);
		detail.SpeedupButtonTap();
		Alerts.YesButtonTap();
		// With 50 cash the boost goes through and the user model's cash drops by one.
		Assert.True(Host.Run(() => GameModels.user.Cash() == 49));
		Assert.Equal("s1", Sent("shipping/boost")["shipping"]);
		Assert.True(s1.is_boosting);
		// A finished boost closes the transporting view and tells the map top TRANSPORTING.
		Assert.Null(m.panels.CurrentPanelName);
		Assert.Equal("TRANSPORTING", probe.seen.Last());
	}

	[Fact]
	public void CollectingAnArrivedShipmentStepsThroughTheResultScreensToItsEnd()
	{
		// The finish reply: quest completed, spot 7 and a vehicle opened, decorations and a help
		// ticket won, and the user raised to level 6.
		Host.Server.SetReply("shipping/finish", "{\"status\":\"ok\",\"is_quest_completed\":true,\"is_first_complete\":true,\"open_spots\":[7],\"open_areas\":[]," +
			"\"normal_decorations\":[1],\"special_decorations\":[101],\"reward_help_tickets\":1,\"help_tickets\":4,\"reward_exp\":30,\"exp\":230," +
			"\"reward_coin\":120,\"coin\":1620,\"level\":6,\"next_level_exp\":500,\"max_gas\":60,\"gas\":60,\"open_vehicle_ids\":[3]}");
		// The map scene is needed here: spot 7's object and the vehicles parked at spots live in
		// the area data it loads.
		MapScene();
		var spot7 = GameModels.user.UserSpots()[7];
		var areas = GameModels.user.OpenedAreas();
		var parked = GameModels.area_data.spotsVehicles;
		// Before the finish, s2 stands parked at spot 5.
		Assert.Contains(GameModels.user.Shippings()["s2"], parked[5].Cast<object>());
		var r = Gui();
		var w = r.mapWIPController;
		var s = r.mapResultsController;
		var clear = s.clearController.panels;
		try {
			r.mapTopController.WIPButtonTap();
			var rows = w.mapListWIPController.list;
			Assert.True(Host.Run(() => rows.Count == 3));
			// s2 has arrived, so its row does not open a detail but starts the finish straight
			// away.
			Enumerable.Range(1, 2).Select(i => Item(rows, i).GetComponentInChildren<MapListQuestItemController>()).Single(c => c.itemData.id == "s2").SelectButtonTap();
			Assert.True(Host.Run(() => s.panels.CurrentPanelName == "MapResultPanel"));
			Assert.Equal("s2", Sent("shipping/finish")["shipping"]);
			// After the finish the completed quest, number 6, is fetched again.
			Assert.Equal(6, Convert.ToInt32(Sent("quest/get")["quest"]));
			var u = GameModels.user;
			// The model takes the reply's totals (1620 coin, 230 exp, level 6, 4 tickets), marks
			// spot 7 opened and drops s2.
			Assert.Equal("1620 230 6 4 True False", string.Join(" ", u.Coin(), u.Exp(), u.Level(), u.HelpTickets(), spot7.is_opened, u.Shippings().ContainsKey("s2")));
			// The finished truck no longer stands at spot 5.
			Assert.False(parked.ContainsKey(5) && parked[5].Count > 0);
			var result = s.panels.transform.Find("MapResultPanel/GameObject");
			Assert.Equal("Done", result.Find("ResultPic").GetComponent<PackedSprite>().CurrentAnim);
			Assert.Equal("Done", s.targetQuestController.cargo1Text.Text);

			// Each shield tap moves the result one step: from the picture to the stamp, the
			// rewards and the item list.
			s.ShieldButtonTap();
			Assert.Equal("GoodJob", result.Find("ResultStamp").GetComponent<PackedSprite>().CurrentAnim);
			Assert.Equal("+120 +30", result.Find("CoinText").GetComponent<SpriteText>().Text + " " + result.Find("ExpText").GetComponent<SpriteText>().Text);
			var items = s.listItemGetController.list;
			Assert.Equal(new[] { "Flower Bed", "Help Ticket" }, Enumerable.Range(0, items.Count).Select(i => Text(items, i, "NameText")));

			// The next tap turns to the clear bonus, opening the spot-area panel first; later taps
			// step through level up and vehicle.
			s.ShieldButtonTap();
			Assert.True(Host.Run(() => clear.CurrentPanelName == "SpotAreaPanel"));
			Assert.Equal("ClearPanel", s.panels.CurrentPanelName);
			Assert.Equal(Word(WordManager.W35), s.clearController.spotAreaText.Text);
			s.ShieldButtonTap();
			Assert.Equal("LevelUpPanel", clear.CurrentPanelName);
			// The level panel shows the level before and after the finish, 5 then 6.
			Assert.Equal("5 → 6", s.clearController.beforeLevelText.Text + " → " + s.clearController.afterLevelText.Text);
			s.ShieldButtonTap();
			Assert.Equal("VehiclePanel", clear.CurrentPanelName);
			Assert.Equal("ButtonPanel", s.naviPanels.CurrentPanelName);
			// After the last clear panel the buttons come up, and OK closes the results.
			s.OkButtonTap();
			// The last three announcements: the opened spot 7 and special decoration 101 from the
			// reply, then RESULTS for the map top.
			Assert.Equal(new object[] { 7, 101, "RESULTS" }, probe.seen.Skip(probe.seen.Count - 3));
			Assert.Null(s.panels.CurrentPanelName);

			// The next result on the same screen opens an area and no spot: its clear bonus shows the title, a tap leads to OK.
			Host.Server.SetReply("shipping/finish", "{\"status\":\"ok\",\"is_quest_completed\":true,\"is_first_complete\":false,\"open_spots\":[],\"open_areas\":[1]," +
				"\"normal_decorations\":[],\"special_decorations\":[],\"reward_help_tickets\":0,\"help_tickets\":4,\"reward_exp\":30,\"exp\":260,\"level\":-1}");
			// The next finish is started only once spot 7's map object shows it opened.
			Assert.True(Host.Run(() => GameModels.area_data.GetSpotObj(7).GetComponent<SpotComponent>().spot.is_opened));
			// Log lines from here on are checked for exceptions at the end of the test.
			int lines = Engine.LogLines.Count;
			// The results event with CallFinishShipping starts a finish for s1 without any row
			// tap.
			EventDispatcher.dispatchEvent("MapResultsEvent", new Hashtable { { "actionType", "CallFinishShipping" }, { "value", u.Shippings()["s1"] } });
			Assert.True(Host.Run(() => s.panels.CurrentPanelName == "MapResultPanel"));
			s.ShieldButtonTap();
			s.ShieldButtonTap();
			Assert.True(Host.Run(() => clear.CurrentPanelName == "TitlePanel", 3));
			// A pause while the clear animation plays out before the next tap.
			Host.Run(() => false, 1.2f);
			s.ShieldButtonTap();
			Assert.Equal("ButtonPanel", s.naviPanels.CurrentPanelName);
			Assert.DoesNotContain(Engine.LogLines.Skip(lines), l => l.Contains("Exception"));
		} finally {
			// Spot 7 and the opened areas are outside the Dispose snapshot, so they are put back
			// here.
			spot7.is_opened = false;
			GameModels.user.OpenedAreas(areas);
		}
	}

	[Fact]
	public void RefusedFinishOpensTheServerError()
	{
		// A refused finish shows the server's own message in a ServerError alert.
		Host.Server.SetReply("shipping/finish", "{\"status\":\"error\",\"error\":\"NotArrived\",\"message\":\"The truck has not arrived yet\"}");
		var r = Gui();
		EventDispatcher.dispatchEvent("MapResultsEvent", new Hashtable { { "actionType", "CallFinishShipping" }, { "value", GameModels.user.Shippings()["s2"] } });
		Assert.True(Host.Run(() => Host.TopAlert() != null));
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		Assert.Equal("The truck has not arrived yet", AlertMessage());
		// The refused shipment stays in the model and the results view never opens.
		Assert.True(GameModels.user.Shippings().ContainsKey("s2"));
		Assert.Null(r.mapResultsController.panels.CurrentPanelName);
	}

	// MapScene as MapTests builds it, loaded by the map move, its map made (MapWipeReadyEvent seen).
	MapController MapScene()
	{
		// The count taken before loading shows when a new MapWipeReadyEvent has come in.
		int seen = probe.seen.Count;
		EventDispatcher.addEventListener("MapWipeReadyEvent", probe, "On");
		var controller = MapTests.MapScene();
		// The map scene's parent joins the roots so Dispose destroys it.
		roots.Add(controller.transform.parent.gameObject);
		Assert.True(Host.Run(() => probe.seen.Count > seen));
		// The listener is removed once the map is made, so later tests' probe.seen does not
		// collect wipe events.
		EventDispatcher.removeEventListener("MapWipeReadyEvent", probe, "On");
		return controller;
	}

	[Fact]
	public void QuestsOnShowABalloonOnEachDestinationCityAndOffRemovesThem()
	{
		// The quest toggle is saved per user id; it is set off so the map starts with quests off,
		// and put back in finally.
		string key = "QuestPlaying" + GameModels.user.UserId();
		int saved = PlayerPrefs.GetInt(key);
		PlayerPrefs.SetInt(key, 0);
		try {
			var map = MapScene();
			var info = map.transform.parent.Find("Map/Info");
			var top = Fill(Make<MapTopController>(Root("TestTop").transform, "Top:MapTopController"));
			top.transform.parent.gameObject.active = true;
			// A short pause so the map places its own icons before the snapshot of the info layer
			// is taken.
			Host.Run(() => false, 0.2f);
			// The info layer already holds the map's own icons (move arrows, arrival times).
			var before = info.Cast<Transform>().ToList();
			Host.Server.ClearRequests();
			top.QuestButtonTap();
			Assert.True(Host.Run(() => info.childCount > before.Count));
			// Turning quests on asks for the active quests, then the available ones.
			Assert.Equal(new[] { "quest/active", "quest/available" }, Host.Methods());
			Assert.Equal(99, Convert.ToInt32(Sent("quest/available")["area"]));
			// Quest 6's city (5) has a truck parked and no cargo left to send; quest 5's (2) holds the claimable relay's icon.
			var at = info.Cast<Transform>().Except(before).Select(b => b.position).ToList();
			var area = GameModels.area_data;
			Assert.Equal(3, at.Count);
			// Each new icon is matched to a spot by world position; the spots with balloons are 3,
			// 6 and 7.
			Assert.Equal(new[] { 3, 6, 7 }, area.spots.Where(p => at.Contains(area.GetSpotObj(p.id).transform.position)).Select(p => p.id).OrderBy(i => i));
			top.QuestButtonTap();
			// Quests off again removes the balloons; the count only includes the earlier icons
			// still alive, as Unity objects destroyed meanwhile test false.
			Assert.True(Host.Run(() => info.childCount == before.Count(b => b)));
		} finally {
			PlayerPrefs.SetInt(key, saved);
		}
	}

	[Fact]
	public void ArriveAndCheerPushesMoveTheMapsVehicleAndIcons()
	{
		var map = MapScene();
		var area = GameModels.area_data;
		// The moving truck for s1 is kept in area.vehicles under its shipment id.
		var truck = ((GameObject)area.vehicles["s1"]).GetComponent<MapVehicleComponent>();
		Host.Server.Push("{\"type\":\"cheer\",\"shipping_id\":\"s1\",\"forwarded_distance\":2,\"forwarded_time\":60,\"elapsed\":600,\"user\":{\"id\":\"u2002\",\"name\":\"Bobby\",\"image\":\"2\"}}");
		// A cheer push for s1 puts its truck into the cheer mode.
		Assert.True(Host.Run(() => truck.mode == MapVehicleComponent.Mode.CHEER));
		Host.Server.Push("{\"type\":\"arrive\",\"shipping_id\":\"s1\"}");
		// An arrive push removes the truck from the moving vehicles and parks the shipment at spot
		// 3, marked transferred.
		Assert.True(Host.Run(() => !area.vehicles.ContainsKey("s1")));
		Assert.True(GameModels.user.Shippings()["s1"].is_transferred);
		Assert.Contains(GameModels.user.Shippings()["s1"], area.spotsVehicles[3].Cast<object>());
		// The truck's object is destroyed at last, so the Unity null test turns false.
		Assert.True(Host.Run(() => !truck));
	}

	[Fact]
	public void ResultSharesGoThroughTheFacebookAndTwitterBridges()
	{
		// Both services start logged out, so each share goes through its login bridge first; the
		// old flags come back in finally.
		bool facebookWas = Facebook.isLoggedIn, twitterWas = Twitter.isLoggedIn;
		Facebook.isLoggedIn = Twitter.isLoggedIn = false;
		// Twitter's share is refused as a duplicate, so the button is expected to come back on.
		Host.Server.SetReply("twitter/share", "{\"status\":\"error\",\"error\":\"Duplicate\",\"message\":\"Status is a duplicate\"}");
		try {
			MapScene();
			var s = Gui().mapResultsController;
			EventDispatcher.dispatchEvent("MapResultsEvent", new Hashtable { { "actionType", "CallFinishShipping" }, { "value", GameModels.user.Shippings()["s2"] } });
			Assert.True(Host.Run(() => s.panels.CurrentPanelName == "MapResultPanel"));
			s.FacebookButtonTap();
			// The login completion is replied through the Android bridge as the platform plugin
			// would send it.
			AndroidActivity.Reply("Facebook", "onLoginComplete", "3600|tok|en");
			// A share that went through leaves the Facebook button disabled.
			Assert.True(Host.Run(() => !s.facebookButton.controlIsEnabled));
			// The message joins the quest number with the service's own word.
			Assert.Equal("No.6 completed!" + Word(WordManager.W73), Sent("facebook/share")["message"]);
			// A refused post leaves the button to try again.
			s.TwitterButtonTap();
			AndroidActivity.Reply("Twitter", "onLoginComplete", "tok|sec");
			Assert.True(Host.Run(() => Host.Methods().Contains("twitter/share")));
			Assert.Equal("No.6 completed!" + Word(WordManager.W72), Sent("twitter/share")["message"]);
			// A pause for the refused reply to come back before the button is checked.
			Host.Run(() => false, 0.3f);
			Assert.True(s.twitterButton.controlIsEnabled);
		} finally {
			Facebook.isLoggedIn = facebookWas;
			Twitter.isLoggedIn = twitterWas;
		}
	}

	[Fact]
	public void PartnerQuestFinishedWithCashAfterTheCautionShowsThePartnerResultAndLeavesQuestSelection()
	{
		// Quest 7 needs 3 cargo of type 181 and has 1 carried, so 2 are missing.
		const string bouquets = "{\"id\":7,\"is_completed\":false,\"to\":6,\"name\":\"Bouquets for Hilltown\",\"type\":\"normal\",\"cargoes\":{\"181\":3}," +
			"\"carried_cargoes\":{\"181\":1},\"reward_coin\":200,\"reward_exp\":50}";
		Host.Server.SetReply("quest/available", "{\"status\":\"ok\",\"quests\":[" + bouquets + "]}");
		// The quest/get reply is the same quest completed: "false" becomes "true" and the carried
		// ":1}" becomes ":3}", while the needed ":3}" is left as it was.
		Host.Server.SetReply("quest/get", "{\"status\":\"ok\",\"quest\":" + bouquets.Replace("false", "true").Replace(":1}", ":3}") + "}");
		MapGUIController r = null;
		MapShippingController sh = null;
		var map = QuestsOn(6, g => {
			r = g;
			var t = Root("TestShippingGUI").transform;
			sh = r.mapShippingController = t.gameObject.AddComponent<MapShippingController>();
			// The partner flow only needs the quest header, the partner detail panel and its navi
			// panel.
			sh.headerPanels = Panels(t, "HeaderPanels", "MapQuestPanel", "MapQuestPanel/RouteInfoPanel");
			sh.panels = Panels(t, "Panels", "MapPartnerDetailPanel");
			sh.naviPanels = Panels(t, "NaviPanels", "NaviQuestPanel");
			sh.mapPartnerDetailController = Fill(Make<MapPartnerDetailController>(t, "PartnerDetail:MapPartnerDetailController"));
			sh.mapPartnerDetailAlertController = Make<MapPartnerDetailAlertController>(t, "PartnerAlert:MapPartnerDetailAlertController");
			return t;
		});
		var city = map.areaData.GetSpotObj(6).transform;
		// The city's grid position is kept to check later that it has moved back.
		var grid = city.localPosition;
		TapCity(map, 6);
		Assert.True(Host.Run(() => sh.panels.CurrentPanelName == "MapPartnerDetailPanel"));
		// Tapping the city selects quest 7 and opens the partner detail.
		Assert.Equal(7, Convert.ToInt32(Sent("quest/select")["quest"]));

		GameModels.user.Cash(3);
		sh.mapPartnerDetailController.FinishButtonTap();
		Assert.Equal("CashCaution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W61), AlertMessage());
		// The price asked is two bouquets, for the two missing cargoes.
		Assert.Equal(GameModels.master.bouquet_price * 2, ((Hashtable)Host.TopAlert()["data"])["cash"]);
		Alerts.YesButtonTap();
		// With 3 cash the purchase cannot be paid, so Yes leads to the cash error.
		Assert.Equal("CashError", Host.TopAlert()["type"]);
		Alerts.NoButtonTap();

		// The next partner quest at Hilltown comes with the quests reloaded after the purchase.
		Host.Server.SetReply("quest/available", "{\"status\":\"ok\",\"quests\":[{\"id\":8,\"is_completed\":false,\"to\":6,\"name\":\"Roses for Hilltown\"," +
			"\"type\":\"normal\",\"cargoes\":{\"181\":4},\"carried_cargoes\":{\"181\":1},\"reward_coin\":90,\"reward_exp\":20}]}");
		GameModels.user.Cash(50);
		// With 50 cash Yes buys the bouquets and the results open with the partner picture.
		sh.mapPartnerDetailController.FinishButtonTap();
		Alerts.YesButtonTap();
		var s = r.mapResultsController;
		Assert.True(Host.Run(() => s.panels.CurrentPanelName == "MapResultPanel"));
		Assert.Equal(7, Convert.ToInt32(Sent("quest/buy_bouquet")["quest"]));
		Assert.Equal(46, GameModels.user.Cash());
		var result = s.panels.transform.Find("MapResultPanel/GameObject");
		Assert.Equal("Partner", result.Find("ResultPic").GetComponent<PackedSprite>().CurrentAnim);
		Assert.Equal("GoodJob", result.Find("ResultStamp").GetComponent<PackedSprite>().CurrentAnim);
		Assert.Equal("+120 +30", result.Find("CoinText").GetComponent<SpriteText>().Text + " " + result.Find("ExpText").GetComponent<SpriteText>().Text);

		s.OkButtonTap();
		// OK on the result reloads the available quests, which now include quest 8.
		Assert.True(Host.Run(() => GameModels.user.AvailableQuests().Any(q => q.id == 8)));
		// Left unhighlighted: Hilltown is back at its place on the grid.
		Assert.Equal(grid, city.localPosition);
		Host.Server.ClearRequests();
		// Requests are cleared first, so the quest/select checked below is the one this tap sends.
		TapCity(map, 6);
		Assert.True(Host.Run(() => Host.Methods().Contains("quest/select")));
		Assert.Equal(8, Convert.ToInt32(Sent("quest/select")["quest"]));
		var detail = sh.mapPartnerDetailController;
		Assert.True(Host.Run(() => detail.questNoText.Text == "No.8"));
		Assert.Equal("MapPartnerDetailPanel", sh.panels.CurrentPanelName);
		// Quest 8 has 1 of 4 carried, so the price is three bouquets.
		Assert.Equal("Roses for Hilltown 1/4 " + GameModels.master.bouquet_price * 3, detail.questText.Text + " " + detail.partnerNoText.Text + "/" +
			detail.totalPartnerNoText.Text + " " + detail.cashText.Text);
		detail.FinishButtonTap();
		Alerts.YesButtonTap();
		// The purchase is sent for quest 8, the newly selected quest.
		Assert.True(Host.Run(() => Host.Methods().Contains("quest/buy_bouquet")));
		Assert.Equal(8, Convert.ToInt32(Sent("quest/buy_bouquet")["quest"]));
	}

	// MapScene with quests Off and the map's quest-select art as its prefabs hold it, the GUI's shipping part built by shipping (its
	// root returned) and started, then quests On through the top menu (the saved toggle put back after), up once the city's balloon is.
	MapController QuestsOn(int city, Func<MapGUIController, Transform> shipping)
	{
		string key = "QuestPlaying" + GameModels.user.UserId();
		int saved = PlayerPrefs.GetInt(key);
		PlayerPrefs.SetInt(key, 0);
		// The first-start mark is stored for this user before the map loads.
		PlayerPrefs.SetString("QuestFirstStarted" + GameModels.user.UserId(), "Started");
		var map = MapScene();
		var icons = map.GetComponent<MapObjIconFactory>();
		// The quest-select art is given its components and filled before the map uses it.
		Fill(icons.questSelectedPanel.AddComponent<MapQuestSelectedPanel>());
		foreach (var (art, type) in new[] { (icons.cargoBalloon, typeof(MapQuestHubCargoBalloon)), (icons.decoBalloon, typeof(MapQuestHubDecoBalloon)),
			(icons.bonusBalloon, typeof(MapQuestHubBonusBalloon)) }) { art.AddComponent<Animation>(); Fill(art.AddComponent(type)); }
		Fill(icons.rewardPanelPrefab.AddComponent<QuestRewardPanel>());
		var select = map.GetComponent<MapQuestSelectController>();
		// The start mark and route line are made as prefabs for the quest select controller.
		select.startMarkPrefab = Resources.CreatePrefab("StartMark").transform;
		select.routeRendererPrefab = Resources.CreatePrefab("RouteLine").AddComponent<LineRenderer>();

		var r = Gui();
		// The caller builds the shipping part under its own root and returns it; that root is
		// switched on only after the controller is filled.
		var t = shipping(r);
		Fill(r.mapShippingController);
		t.gameObject.active = true;
		// One frame lets the newly switched-on shipping part start before quests are turned on.
		Engine.Frame();

		r.mapTopController.QuestButtonTap();
		// The toggle goes back right after the tap; the tap has already read it as off.
		PlayerPrefs.SetInt(key, saved);
		var balloons = map.transform.parent.Find("Map/Info");
		var at = map.areaData.GetSpotObj(city).transform.position;
		// The tap's result is awaited through the balloon at the city's world position.
		Assert.True(Host.Run(() => balloons.Cast<Transform>().Any(b => b.position == at)));
		// Cleared so the caller's Sent sees only the requests its own taps cause.
		Host.Server.ClearRequests();
		return map;
	}

	// SHP-2: what MapGUIScene holds for the create flow (header with the route info, panels, the truck list, the alerts, the start
	// animation's prefab), joined to the router; the map's quest-select art as its prefabs hold it; then quests on and a tap on
	// Hilltown (spot 6, quest 3): the truck step is up.
	MapShippingController QuestPicked(out MapController map)
	{
		MapShippingController sh = null;
		map = QuestsOn(6, r => {
			var t = Root("TestShippingGUI").transform;
			sh = r.mapShippingController = t.gameObject.AddComponent<MapShippingController>();
			sh.headerPanels = Panels(t, "HeaderPanels", "MapQuestPanel", "MapQuestPanel/RouteInfoPanel");
			// The route info holds the gas bars and the time and cargo texts that Routed reads.
			var info = Make(sh.headerPanels.transform.Find("MapQuestPanel/RouteInfoPanel"), "GameObject").transform;
			foreach (var part in new[] { "GasBar", "GasUseBar", "Text" }) Make(info, part);
			foreach (var part in new[] { "TimeText:SpriteText", "CargoText:SpriteText" }) Make(info.Find("Text"), part);
			sh.panels = Panels(t, "Panels", "MapMachinePanel", "MapAnimePanel");
			sh.naviPanels = Panels(t, "NaviPanels", "NaviMachinePanel", "NaviRoutePanel");
			// The truck row template has its controller filled before it is handed to the list.
			var row = Row(t, "TruckRow", "ItemBox", "SelectButton", "MapMachineListShippingItemController:MapMachineListShippingItemController");
			Fill(row.transform.Find("MapMachineListShippingItemController").GetComponent<MapMachineListShippingItemController>());
			sh.mapMachineListShippingController = List<MapMachineListShippingController>(t, row);
			// The truck list's window gets an interactive panel.
			sh.mapMachineListShippingController.machineWindow.gameObject.AddComponent<UIInteractivePanel>();
			sh.mapListPartnerController = Fill(Make<MapListPartnerController>(t, "Partners:MapListPartnerController"));
			sh.targetQuestController = Target(t);
			// The start animation is kept as a prefab; once instantiated it is found by name as
			// ShippingAnimation(Clone).
			var anim = Resources.CreatePrefab("ShippingAnimation");
			anim.AddComponent<Animation>();
			sh.shippingAnimationController = anim.AddComponent<ShippingAnimationController>();
			// Trucks in the animation are placed under this Vehicles child.
			sh.shippingAnimationController.vehileContainer = Make(anim.transform, "Vehicles").transform;
			sh.mapShippingAlertController = Make<MapShippingAlertController>(t, "ShippingAlert:MapShippingAlertController");
			sh.mapMachineAlertController = Make<MapMachineAlertController>(t, "MachineAlert:MapMachineAlertController");
			return t;
		});
		TapCity(map, 6);
		Assert.True(Host.Run(() => sh.panels.CurrentPanelName == "MapMachinePanel"));
		// The city tap selects quest 3 and opens the truck step.
		Assert.Equal(3, Convert.ToInt32(Sent("quest/select")["quest"]));
		Assert.Equal("MapQuestPanel", sh.headerPanels.CurrentPanelName);
		Assert.Equal("No.3 Lumber for Hilltown", sh.targetQuestController.questNoText.Text + " " + sh.targetQuestController.questText.Text);
		return sh;
	}

	// A tap on a city, as the engine sends it to MapMaker.
	static void TapCity(MapController map, int spot)
	{
		// The spot's grid index plus the centre offset is turned into a 3D position on the map,
		// then into world space by the map's transform.
		var at = map.areaData.spots.Single(s => s.id == spot).local_loc + AreaDataModel._SPOT_CENTER_AJUST;
		Tap(map, map.areaData.map.TransformPoint(MapUtil.IndexToPosition3D(at)));
	}

	static void Tap(MapController map, Vector3 world)
	{
		// The converter's world position stands for the touch point that MapMaker reads on mouse
		// down and up.
		ToughToMouseConverter.worldMousePosition = world;
		var maker = map.areaData.map.GetComponent<MapMaker>();
		// A press and release at the same point count as a tap.
		maker.OnMouseDown();
		maker.OnMouseUp();
	}

	// Picks truck row i and adds Woodvale (spot 5, the lumber) to the route.
	static void Routed(MapController map, MapShippingController sh, int i, string cargo)
	{
		// Picking a free truck row moves the navi to the route step.
		Item(sh.mapMachineListShippingController.list, i).GetComponentInChildren<MapMachineListShippingItemController>().SelectButtonTap();
		Assert.Equal("NaviRoutePanel", sh.naviPanels.CurrentPanelName);
		TapCity(map, 5);
		var info = sh.headerPanels.transform.Find("MapQuestPanel/RouteInfoPanel/GameObject/Text");
		// The route info updates only when the route search reply comes in, so its cargo text is
		// awaited.
		Assert.True(Host.Run(() => info.Find("CargoText").GetComponent<SpriteText>().Text == cargo));
		// The search covers start, Woodvale and Hilltown: spots 1, 5 and 6; the sent numbers read
		// back as doubles.
		Assert.Equal(new object[] { 1.0, 5.0, 6.0 }, ((ArrayList)Sent("route/search")["spots"]).ToArray());
		// The route's time is 1500 seconds, as formatted by TimeUtil.SecondsToString.
		Assert.Equal(TimeUtil.SecondsToString(1500), info.Find("TimeText").GetComponent<SpriteText>().Text);
	}

	/// <summary>
	/// The create reply for a route 1 to 5 to 6: its two road segments give distance 14 + 8 = 22
	/// and time 900 + 600 = 1500, and 6 gas used leaves 34.
	/// </summary>
	static string Created(string id) { return "{\"status\":\"ok\",\"id\":\"" + id + "\",\"used_gas\":6,\"gas\":34,\"distance\":22,\"started_at\":1700000500,\"time\":1500," +
		"\"from\":1,\"to\":6,\"segments\":[{\"from\":1,\"to\":5,\"type\":\"road\",\"distance\":14,\"time\":900,\"path\":[[8,3],[8,13]]}," +
		"{\"from\":5,\"to\":6,\"type\":\"road\",\"distance\":8,\"time\":600,\"path\":[[8,13],[4,13]]}],\"user_vehicle\":{\"id\":\"uv1\",\"remaining\":50,\"vehicle_id\":1}," +
		"\"is_transferred\":false,\"is_completed\":false,\"elapsed\":0,\"cheers\":[],\"quest\":{\"id\":3,\"type\":\"normal\"}," +
		"\"cargoes\":[{\"spot\":5,\"id\":21,\"num\":3,\"weight\":2}],\"bonuses\":[]}"; }

	[Fact]
	public void CreatingAShipmentPicksAQuestCityAFreeTruckAndARouteThenStartsIt()
	{
		// A one-crate truck, so that the capacity check bites on the second city.
		Host.Server.SetReply("vehicle/available", "{\"status\":\"ok\",\"road\":[{\"id\":\"uv1\",\"master_id\":1,\"name\":\"Mini Truck\",\"capacity\":1,\"speed\":700,\"mileage\":100,\"remaining\":50}]}");
		Host.Server.SetReply("shipping/create", Created("s21"));
		var sh = QuestPicked(out var map);
		// The picked city's balloon shows the quest's reward itself; the other quest cities' balloons (spots 3 and 7) get theirs.
		var info = map.transform.parent.Find("Map/Info");
		// Two reward panels on the map, both outside the selected city's panel.
		Assert.Equal(2, info.GetComponentsInChildren<QuestRewardPanel>().Length);
		Assert.Empty(info.GetComponentInChildren<MapQuestSelectedPanel>().GetComponentsInChildren<QuestRewardPanel>());
		var trucks = sh.mapMachineListShippingController;
		// Three trucks listed; the name text is set only once the first truck's detail is shown.
		Assert.True(Host.Run(() => trucks.list.Count == 3 && trucks.nameText.Text != ""));
		// After the first recorded request, the truck list asks for the vehicle list, the
		// available trucks and those in use.
		Assert.Equal(new[] { "vehicle/list", "vehicle/available", "vehicle/inuse" }, Host.Methods().Skip(1));
		// The detail of the first truck: its name, capacity 1 and remaining 50 of 50.
		Assert.Equal("Mini Truck 1 50 / 50", trucks.nameText.Text + " " + trucks.maxLoadText.Text + " " + trucks.lifeText.Text);
		// A busy truck can't be picked.
		Item(trucks.list, 1).GetComponentInChildren<MapMachineListShippingItemController>().SelectButtonTap();
		// Tapping a busy truck leaves the navi on the truck step.
		Assert.Equal("NaviMachinePanel", sh.naviPanels.CurrentPanelName);

		// One crate of lumber fills the one-crate truck, so its cargo reads 1/1.
		Routed(map, sh, 0, "1/1");
		Assert.Equal(1, Convert.ToInt32(Sent("route/search")["vehicle"]));
		// Fishport (the decoration bonus) would be a second crate: refused with a buzz, no search.
		int lines = Engine.LogLines.Count;
		TapCity(map, 3);
		// The refused city leaves a vibrate call in the log.
		Assert.Contains("[Log] iPhoneUtils.Vibrate", Engine.LogLines.Skip(lines));
		// The refused city triggers no second route search.
		Assert.Single(Host.Methods(), m => m == "route/search");

		// The start check sends shipping/create and plays the start animation.
		sh.ShippingStartCheck();
		Assert.True(Host.Run(() => GameObject.Find("ShippingAnimation(Clone)") != null));
		var create = Sent("shipping/create");
		// The create request holds the quest, the truck and the route spots in order.
		Assert.Equal("3 uv1 1,5,6", create["quest"] + " " + create["user_vehicle"] + " " + string.Join(",", ((ArrayList)create["spots"]).ToArray()));
		Assert.True(map.areaData.vehicles.ContainsKey("s21"));
		// Gas is taken from the reply's total, 34.
		Assert.Equal(34, GameModels.user.Gas());
		GameObject.Find("ShippingAnimation(Clone)").GetComponent<ShippingAnimationController>().OnAnimationFinish();
		// The animation's end closes the header, panels and navi: all three current names are
		// null.
		Assert.Equal(new string[3], new[] { sh.headerPanels.CurrentPanelName, sh.panels.CurrentPanelName, sh.naviPanels.CurrentPanelName });
		Assert.Equal("SHIPPING", probe.seen.Last());
		// Out of quest selection: once the requests that follow are answered, a tap on the new truck opens its detail.
		Assert.True(Host.Settle());
		Tap(map, ((GameObject)map.areaData.vehicles["s21"]).transform.position);
		// The tap on the moving truck opens its detail in the transporting view.
		Assert.Equal("MapDetailPanel", GameObject.Find("TestMapGUI/Transporting").GetComponent<MapTransportingController>().panels.CurrentPanelName);
	}

	[Fact]
	public void CreateFlowErrorsNoTruckLastCargoShortGasAndARefusedStart()
	{
		// The gas/cash HUD of CommonGUIScene, whose gas store the gas error's Yes opens.
		var hud = Make<GasCashController>(Root("TestGasCash").transform, "GasCash:GasCashController");
		hud.gasListController = List<GasListController>(hud.transform, Row(hud.transform, "GasRow"));
		hud.cashListController = List<CashListController>(hud.transform, Row(hud.transform, "CashRow"));
		hud.cashExpireListController = List<CashExpireListController>(hud.transform, Row(hud.transform, "ExpireRow"));
		// The gas panel is added under the filled HUD's panel set, where the gas error's Yes opens
		// it.
		Make(Fill(hud).gasCashPanels.transform, "GasPanel:UIInteractivePanel");
		hud.transform.parent.gameObject.active = true;

		// No truck at all: the truck error (its Yes opens the truck store, STORE-1).
		Host.Server.SetReply("vehicle/available", "{\"status\":\"ok\",\"road\":[]}");
		Host.Server.SetReply("vehicle/inuse", "{\"status\":\"ok\",\"road\":[]}");
		var sh = QuestPicked(out var map);
		Assert.True(Host.Run(() => Host.TopAlert() != null));
		Assert.Equal("VehicleError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W62), AlertMessage());
		Alerts.NoButtonTap();

		// Quest 6's last cargo is already on its way.
		EventDispatcher.dispatchEvent("MapShippingEvent", new Hashtable { { "type", "QuestSelect" }, { "value", GameModels.user.ActiveQuests().Single(q => q.id == 6) } });
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W31), AlertMessage());
		Alerts.OkButtonTap();
		// After the error the target quest is still quest 3.
		Assert.Equal("No.3", sh.targetQuestController.questNoText.Text);

		// The error ended the flow: Hilltown's quest is picked again. A truck bought meanwhile reloads the list (GarageUpdate);
		// short of gas, the start opens the gas error, whose Yes opens the gas store.
		Host.Server.ResetReplies();
		Host.Server.SetReply("company/list_gas", "{\"status\":\"ok\",\"items\":[]}");
		Assert.True(Host.Settle());
		TapCity(map, 6);
		Assert.True(Host.Run(() => sh.panels.CurrentPanelName == "MapMachinePanel"));
		// GarageUpdate reloads the truck list, which now has four rows.
		EventDispatcher.dispatchEvent("GarageUpdate", GameModels.user.MasterVehicles()[1]);
		Assert.True(Host.Run(() => sh.mapMachineListShippingController.list.Count == 4));
		// The first truck now carries the crate with room to spare: 1/10.
		Routed(map, sh, 0, "1/10");
		// With 5 gas the route cannot start: the gas error opens before any request.
		GameModels.user.Gas(5);
		sh.ShippingStartCheck();
		Assert.Equal("GasError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W26), AlertMessage());
		Alerts.YesButtonTap();
		// Yes on the gas error opens the HUD's gas panel and closes the alert.
		Assert.True(Host.Run(() => hud.gasCashPanels.CurrentPanelName == "GasPanel"));
		Assert.Null(Host.TopAlert());

		// A refused start: the server error for the route panel (W48), no shipment added.
		GameModels.user.Gas(40);
		Host.Server.SetReply("shipping/create", "{\"status\":\"error\",\"error\":\"QuestClosed\",\"message\":\"The quest is closed\"}");
		sh.ShippingStartCheck();
		Assert.True(Host.Run(() => Host.TopAlert() != null));
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		// The refused start shows the route panel's own word W48, not the server's message.
		Assert.Equal(Word(WordManager.W48), AlertMessage());
		// No shipment was added: only s1 and s2 remain.
		Assert.Equal(new[] { "s1", "s2" }, GameModels.user.Shippings().Keys.OrderBy(k => k));
	}
}
