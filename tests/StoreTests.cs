// Jobs GAR-1, GAR-2, STORE-1 … STORE-3, GAS-1 … GAS-4: garage, truck store, gas and cash, and their error paths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor makes a fresh gas/cash HUD and
/// Dispose puts the user's values and the common GUI back.
/// </summary>
public class StoreTests : IDisposable
{
	/// <summary>
	/// Top-level objects only; Obj adds an object here when it has no parent, and its children go
	/// when it is destroyed.
	/// </summary>
	readonly List<GameObject> made = new List<GameObject>();
	/// <summary>
	/// The user's coin, cash and gas at construction, written back at the end of Dispose.
	/// </summary>
	readonly int coin, cash, gas;
	readonly Dictionary<int, VehicleModel.MasterVehicle> masters;
	readonly GasCashController hud, commonHud;
	readonly CommonGUIController common;
	readonly bool switchedOn;
	/// <summary>
	/// Private switch field of CommonGUIController, reached by reflection so Dispose can restore
	/// it.
	/// </summary>
	static readonly System.Reflection.FieldInfo onFlag = typeof(CommonGUIController).GetField("onFlag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
	static UserDataModel User { get { return GameModels.user; } }

	// What CommonGUIScene holds: the gas/cash HUD with its stores and lists.
	public StoreTests()
	{
		Host.Boot();
		coin = User.Coin(); cash = User.Cash(); gas = User.Gas(); masters = User.MasterVehicles();
		hud = Obj<GasCashController>("GasCashController");
		var t = hud.transform;
		hud.buttonPanel = Obj<UIInteractivePanel>("ButtonPanel", t);
		hud.gasCashPanels = Obj<UIPanelManager>("GasCashPanels", t);
		Obj<UIInteractivePanel>("GasPanel", hud.gasCashPanels.transform);
		Obj<UIInteractivePanel>("CashPanel", hud.gasCashPanels.transform);
		hud.gasListController = List<GasListController>(t, Row("GasItemController", "Icon", "TitleText", "CashText"));
		hud.cashListController = List<CashListController>(t, Row("CashItemController", "Icon", "TitleText"));
		// Three cash items of 10, 40 and 90 with icon indexes 0 to 2; the tests expect "Charge 40
		// Cash" and the product cash40 from the second one.
		hud.cashListController.listModel = new[] { 10, 40, 90 }.Select((n, i) => new CashListModel { iconIndex = i, cash = n }).ToArray();
		hud.cashExpireListController = List<CashExpireListController>(t, Row("CashExpireItemController", "DateText", "CashText"));
		hud.cashExpireListController.fromText = Obj<SpriteText>("FromText", t);
		hud.cashExpireListController.toText = Obj<SpriteText>("ToText", t);
		hud.gasCashAlertController = Obj<GasCashAlertController>("GasCashAlertController", t);
		hud.gasChara = Obj<PackedSprite>("GasChara", t);
		hud.cashChara = Obj<PackedSprite>("CashChara", t);
		hud.cashBuyStatus = Obj<PackedSprite>("CashBuyStatus", t);
		hud.gasBar = Obj<Transform>("GasBar", t);
		hud.gasText = Obj<SpriteText>("GasText", t);
		hud.coinText = Obj<SpriteText>("CoinText", t);
		hud.cashText = Obj<SpriteText>("CashText", t);
		// The scene's own CommonGUIController if the host has loaded it, else one as the scene holds it.
		common = GameObject.Find("CommonGUIScene")?.GetComponent<CommonGUIController>() ?? Obj<CommonGUIController>("CommonGUIController");
		// The scene's HUD is kept and replaced with this one, so the static GasCashSwitch acts on
		// the test's HUD until Dispose restores it.
		commonHud = common.gasCashController;
		switchedOn = (bool)onFlag.GetValue(common);
		common.gasCashController = hud;
		// One frame lets the new components start before a test runs.
		Engine.Frame();
	}

	public void Dispose()
	{
		// Settles pending work and closes alerts before the panels are closed, so no reply or
		// alert comes in after the objects go.
		Host.Settle();
		AlertController.GetInstance().CloseAllAlert();
		Host.Server.ResetReplies();
		// A store left open keeps the map shield up: it is closed as its close button would.
		string open = hud.gasCashPanels.CurrentPanelName;
		if (open == "GasPanel") hud.GasCloseButtonTap();
		if (open == "CashPanel") hud.CashCloseButtonTap();
		// Waits 0.6 seconds of game time, only when a panel was open.
		float end = Time.time + 0.6f;
		if (open != null) Host.Run(() => Time.time >= end);
		// The Unity bool test is false when common has been destroyed, so nothing is written back
		// to a dead object.
		if (common) { common.gasCashController = commonHud; onFlag.SetValue(common, switchedOn); }
		foreach (var go in made) UnityEngine.Object.Destroy(go);
		Engine.Frame();
		// The user values are restored last, after the HUD that shows them is gone.
		User.Coin(coin); User.Cash(cash); User.Gas(gas); User.MasterVehicles(masters);
	}

	/// <summary>
	/// A new GameObject with T added; for Transform the object's own transform is returned, since a
	/// Transform cannot be added.
	/// </summary>
	T Obj<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		else made.Add(go);
		return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
	}

	// A list item prefab: the container, its parts (…Text: text, …Box: holder, else sprite) and the item controller.
	GameObject Row(string controller, params string[] parts)
	{
		// The row comes from Resources.CreatePrefab under the controller name plus "Row".
		var row = Resources.CreatePrefab(controller + "Row");
		row.AddComponent<UIListItemContainer>();
		foreach (var p in parts)
			if (p.EndsWith("Text")) Obj<SpriteText>(p, row.transform);
			else if (p.EndsWith("Box")) Obj<Transform>(p, row.transform);
			else Obj<PackedSprite>(p, row.transform);
		// The controller's child is named after the controller type, which is how Item finds it by
		// type name.
		Obj<Transform>(controller, row.transform).gameObject.AddComponent(controller);
		return row;
	}

	/// <summary>
	/// The list controller gets a child UIScrollList named "List" and uses the row as its item
	/// template.
	/// </summary>
	T List<T>(Transform parent, GameObject row) where T : BaseList
	{
		var l = Obj<T>(typeof(T).Name, parent);
		l.list = Obj<UIScrollList>("List", l.transform);
		l.listItem = row;
		return l;
	}

	/// <summary>
	/// Each list item is cast to Component to reach its transform.
	/// </summary>
	static Transform[] Rows(BaseList l) { return Enumerable.Range(0, l.list.Count).Select(i => ((Component)l.list.GetItem(i)).transform).ToArray(); }
	static string Text(Transform row, string child) { return row.Find(child).GetComponent<SpriteText>().Text; }
	static T Item<T>(Transform row) where T : Component { return row.Find(typeof(T).Name).GetComponent<T>(); }
	static bool Loaded(BaseList l, int n) { return l.list.Count == n; }
	/// <summary>
	/// Decoded with JSON.JsonDecode, so values keep their types; the tests use Convert.ToInt32 for
	/// numbers.
	/// </summary>
	static Hashtable Sent(string method) { return (Hashtable)JSON.JsonDecode(Host.Server.Requests.Last(r => r.method == method).json); }
	/// <summary>
	/// Reads a field of the top alert's data table; it throws if no alert is open.
	/// </summary>
	static object Data(string key) { return ((Hashtable)Host.TopAlert()["data"])[key]; }
	/// <summary>
	/// The word's entry for the user's language.
	/// </summary>
	static string Word(Hashtable w) { return (string)w[User.Language()]; }

	// The garage scene: its controller, list and window, and the truck store clone.
	GarageController Garage()
	{
		var g = Obj<GarageController>("GarageController");
		g.garageListController = List<GarageListController>(g.transform, Row("GarageItemController", "ItemBox", "Banner"));
		var w = g.garageWindowController = Obj<GarageWindowController>("GarageWindow", g.transform);
		w.window = Obj<UIInteractivePanel>("Window", w.transform).gameObject;
		w.shield = Obj<Transform>("Shield", w.transform).gameObject;
		w.garageAlertController = Obj<GarageAlertController>("GarageAlert", w.transform);
		w.nameText = Obj<SpriteText>("NameText", w.transform);
		w.maxLoadText = Obj<SpriteText>("MaxLoadText", w.transform);
		w.lifeText = Obj<SpriteText>("LifeText", w.transform);
		w.speedLevel = Obj<PackedSprite>("SpeedLevel", w.transform);
		g.truckStoreClone = StoreClone(g.transform);
		// The garage is returned only once its list shows four trucks.
		Assert.True(Host.Run(() => Loaded(g.garageListController, 4)));
		return g;
	}

	// The truck store prefab that ObjectClone copies in.
	ObjectClone StoreClone(Transform parent)
	{
		var clone = Obj<ObjectClone>("TruckStoreClone", parent);
		// The clone targets its own object; the TruckStore prefab it copies holds the store
		// controller as a child.
		clone.target = clone.gameObject;
		clone.original = Resources.CreatePrefab("TruckStore");
		var s = Obj<TruckStoreController>("TruckStoreController", clone.original.transform);
		s.truckStore = clone.original;
		s.truckStorePanels = Obj<UIPanelManager>("Panels", s.transform);
		Obj<UIInteractivePanel>("TruckStorePanel", s.truckStorePanels.transform);
		s.truckStoreListController = List<TruckStoreListController>(s.transform,
			Row("TruckStoreItemController", "IconBox", "NameText", "MaxLoadText", "CoinText", "CashText", "CoinIcon", "CashIcon", "SpeedLevel"));
		// Locked trucks use this separate row, with one CoinCashText and RequiresLevelText in
		// place of the price texts.
		s.truckStoreListController.listLockItem =
			Row("TruckStoreLockItemController", "IconBox", "NameText", "MaxLoadText", "CoinCashText", "RequiresLevelText", "CashIcon", "SpeedLevel");
		s.truckStoreAlertController = Obj<TruckStoreAlertController>("TruckStoreAlert", s.transform);
		s.chara = Obj<PackedSprite>("Chara", s.transform);
		return clone;
	}

	static TruckStoreController Store()
	{
		TruckStoreController s = null;
		// Polls until a store named TruckStoreController exists and its list has three rows.
		Assert.True(Host.Run(() => (s = GameObject.Find("TruckStoreController")?.GetComponent<TruckStoreController>()) != null
			&& Loaded(s.truckStoreListController, 3)));
		return s;
	}

	[Fact]
	public void GarageListsTheTrucksAndTheWindowShowsTheChosenOne()
	{
		// The master vehicles as a fresh log-in leaves them: its chain never asks vehicle/list.
		Assert.DoesNotContain("vehicle/list", Host.BootRequests);
		// A new UserDataModel's default master vehicles replace whatever earlier tests left.
		User.MasterVehicles(new UserDataModel().MasterVehicles());
		var garage = Garage();
		var rows = Rows(garage.garageListController);
		Assert.Equal(new[] { "1(Clone)", "2(Clone)", "2(Clone)", "1(Clone)" }, rows.Select(r => r.Find("ItemBox").Cast<Transform>().Single().name));
		// Only the last two rows show a banner; the third one plays the State animation.
		Assert.Equal(new[] { false, false, true, true }, rows.Select(r => r.Find("Banner").gameObject.active));
		Assert.Equal("State", rows[2].Find("Banner").GetComponent<PackedSprite>().CurrentAnim);
		Item<GarageItemController>(rows[1]).SelectButtonTap();
		var w = garage.garageWindowController;
		Assert.True(w.window.GetComponent<UIInteractivePanel>().IsShowing);
		Assert.Equal(new[] { "Big Truck", "30", "100/100" }, new[] { w.nameText.Text, w.maxLoadText.Text, w.lifeText.Text });
		// The window shows the truck's speed as frame 2 of SpeedLevel.
		Assert.Equal(2, w.speedLevel.CurrentFrame);
		w.CloseButtonTap();
		// A row with a banner does not open the window.
		Item<GarageItemController>(rows[2]).SelectButtonTap();
		Assert.False(w.window.GetComponent<UIInteractivePanel>().IsShowing);
	}

	[Fact]
	public void SellingATruckAfterTheCautionRaisesCoinAndDropsItFromTheList()
	{
		var garage = Garage();
		var w = garage.garageWindowController;
		Item<GarageItemController>(Rows(garage.garageListController)[1]).SelectButtonTap();
		w.SaleButtonTap();
		// Selling the second truck offers 15 coin; No backs out without a request.
		Assert.Equal<object>(15, Data("coin"));
		AlertController.GetInstance().NoButtonTap();
		Item<GarageItemController>(Rows(garage.garageListController)[0]).SelectButtonTap();
		w.SaleButtonTap();
		Assert.Equal("CoinCaution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W42), Data("message"));
		// The first truck sells for 250, so coin goes from 1500 to 1750.
		Assert.Equal<object>(250, Data("coin"));
		// After the sale the garage reloads from vehicle/available; this reply has one road truck,
		// so the list drops from four rows to three.
		Host.Server.SetReply("vehicle/available", "{\"status\":\"ok\",\"road\":[{\"id\":\"uv4\",\"master_id\":2,\"name\":\"Big Truck\",\"capacity\":30,\"speed\":900,\"mileage\":80,\"remaining\":100}]}");
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => User.Coin() == 1750 && Loaded(garage.garageListController, 3)));
		Assert.Equal("uv1", Sent("vehicle/sell")["user_vehicle"]);
		Assert.Null(Host.TopAlert());
		// The HUD writes coin with a thousands separator: 1750 shows as "1,750".
		Assert.Equal("1,750", hud.coinText.Text);
		Assert.False(w.window.GetComponent<UIInteractivePanel>().IsShowing);
		Assert.Equal(new[] { "2(Clone)", "2(Clone)", "1(Clone)" }, Rows(garage.garageListController).Select(r => r.Find("ItemBox").Cast<Transform>().Single().name));
	}

	[Fact]
	public void TruckStoreOpensFromTheGarageAndFromTheMapAndListsOpenAndLockedTrucks()
	{
		var garage = Garage();
		garage.BuyTruckButtonTap();
		var store = Store();
		Assert.Equal("TruckStorePanel", store.truckStorePanels.CurrentPanelName);
		var rows = Rows(store.truckStoreListController);
		Assert.Equal(new[] { "Mini Truck 50/50", "Big Truck 100/100", "Rocket Truck 150/150" }, rows.Select(r => Text(r, "NameText")));
		Assert.Equal(new[] { "500", "30" }, new[] { Text(rows[0], "CoinText"), Text(rows[1], "CashText") });
		// Both price texts sit at z -1.
		Assert.Equal(new[] { -1f, -1f }, new[] { rows[0].Find("CoinText").localPosition.z, rows[1].Find("CashText").localPosition.z });
		// The locked third truck shows its price of 50 and a required level of 10.
		Assert.Equal(new[] { "50", "10" }, new[] { Text(rows[2], "CoinCashText"), Text(rows[2], "RequiresLevelText") });
		store.CloseButtonTap();
		Assert.True(Host.Run(() => GameObject.Find("TruckStoreController") == null));

		// The map's truck step: the no-truck alert (W62), Yes.
		var map = Obj<MapShippingController>("MapShippingController");
		map.headerPanels = Obj<UIPanelManager>("HeaderPanels", map.transform);
		Obj<UIInteractivePanel>("RouteInfoPanel", Obj<Transform>("MapQuestPanel", map.headerPanels.transform));
		map.shield = Obj<Transform>("Shield", map.transform);
		map.truckStoreClone = StoreClone(map.transform);
		map.mapMachineAlertController = Obj<MapMachineAlertController>("MapMachineAlert", map.transform);
		Engine.Frame();
		// The map's no-truck event opens the VehicleError alert, and Yes on it opens the store
		// through the map's own clone.
		EventDispatcher.dispatchEvent("VehicleNothingEvent", true);
		Assert.Equal("VehicleError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W62), Data("message"));
		AlertController.GetInstance().YesButtonTap();
		Assert.Equal("TruckStorePanel", Store().truckStorePanels.CurrentPanelName);
	}

	[Fact]
	public void BuyingATruckByCoinOrCashClosesTheStoreAndReloadsTheGarage()
	{
		var garage = Garage();
		// Row 0 is bought with coin for 500 and row 1 with cash for 30; each pass opens the store
		// again from the garage.
		foreach (var (row, type, price) in new[] { (0, "CoinCaution", "coin"), (1, "CashCaution", "cash") }) {
			garage.BuyTruckButtonTap();
			Item<TruckStoreItemController>(Rows(Store().truckStoreListController)[row]).SelectButtonTap();
			Assert.Equal(type, Host.TopAlert()["type"]);
			Assert.Equal(Word(WordManager.W86), Data("message"));
			Assert.Equal<object>(row == 0 ? 500 : 30, Data(price));
			// Cleared before Yes, so the request list holds exactly the buy and the reload that
			// follows it.
			Host.Server.ClearRequests();
			AlertController.GetInstance().YesButtonTap();
			Assert.True(Host.Run(() => GameObject.Find("TruckStoreController") == null && Host.Methods().Contains("vehicle/inuse") && Loaded(garage.garageListController, 4)));
			// The vehicle id sent is the row number plus one.
			Assert.Equal(row + 1, Convert.ToInt32(Sent("vehicle/buy")["vehicle"]));
			Assert.Equal(new[] { "vehicle/buy", "vehicle/available", "vehicle/inuse" }, Host.Methods());
			Assert.Null(Host.TopAlert());
		}
		// 1500 less the 500 coin truck leaves 1000; the cash purchase does not touch coin.
		Assert.Equal(1000, User.Coin());
		Assert.Equal("1,000", hud.coinText.Text);
	}

	[Fact]
	public void ShortCoinOrCashOpensItsErrorAlert()
	{
		var garage = Garage();
		garage.BuyTruckButtonTap();
		var rows = Rows(Store().truckStoreListController);
		// One coin below the 500 price, so Yes gives CoinError (W27) and no purchase.
		User.Coin(499);
		Item<TruckStoreItemController>(rows[0]).SelectButtonTap();
		AlertController.GetInstance().YesButtonTap();
		Assert.Equal("CoinError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W27), Data("message"));
		AlertController.GetInstance().OkButtonTap();
		Assert.Null(Host.TopAlert());
		// One cash below the 30 price, so Yes gives CashError (W28), and Yes on that opens the
		// cash store.
		User.Cash(29);
		Item<TruckStoreItemController>(rows[1]).SelectButtonTap();
		AlertController.GetInstance().YesButtonTap();
		Assert.Equal("CashError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W28), Data("message"));
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => Loaded(hud.cashListController, 3)));
		Assert.Equal("CashPanel", hud.gasCashPanels.CurrentPanelName);
		Assert.DoesNotContain("vehicle/buy", Host.Methods());
	}

	[Fact]
	public void UnlockingALockedTruckWithCashShowsItOpened()
	{
		var garage = Garage();
		garage.BuyTruckButtonTap();
		var store = Store();
		Item<TruckStoreLockItemController>(Rows(store.truckStoreListController)[2]).SelectButtonTap();
		Assert.Equal("CashCaution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W87), Data("message"));
		Assert.Equal<object>(50, Data("cash"));
		// The stored vehicle/list reply is rewritten so the reload sees the truck as opened.
		Host.Server.SetReply("vehicle/list", Host.Server.GetReply("vehicle/list").Replace("\"is_opened\":false", "\"is_opened\":true"));
		AlertController.GetInstance().YesButtonTap();
		// After unlocking, cash goes from 50 to 0, and row 2 holds a TruckStoreItemController
		// instead of a lock item.
		Assert.True(Host.Run(() => User.Cash() == 0 && Rows(store.truckStoreListController).Length == 3 && Rows(store.truckStoreListController)[2].Find("TruckStoreItemController") != null));
		Assert.Equal(3, Convert.ToInt32(Sent("vehicle/open")["vehicle"]));
		Assert.True(User.MasterVehicles()[3].is_opened);
		// The opened truck now shows its coin price, 5,000.
		Assert.Equal("5,000", Text(Rows(store.truckStoreListController)[2], "CoinText"));
		Assert.Equal("0", hud.cashText.Text);
		Assert.Null(Host.TopAlert());
	}

	[Fact]
	public void HudShowsGasCoinAndCashAndFollowsTheModels()
	{
		Assert.Equal(new[] { "40 / 50", "1,500", "50" }, new[] { hud.gasText.Text, hud.coinText.Text, hud.cashText.Text });
		// The bar's x scale is gas over capacity: 40 / 50 = 0.8.
		Assert.True(Host.Run(() => Math.Abs(hud.gasBar.localScale.x - 0.8f) < 0.01f));
		User.Gas(25); User.Coin(2345); User.Cash(7);
		Assert.Equal(new[] { "25 / 50", "2,345", "7" }, new[] { hud.gasText.Text, hud.coinText.Text, hud.cashText.Text });
		// After OnGasAdded(12) the text is expected to read "12 / 50".
		User.OnGasAdded(12);
		Assert.Equal("12 / 50", hud.gasText.Text);
		// Switched off and on first so the later off starts from a shown button panel.
		CommonGUIController.GasCashSwitch(false);
		CommonGUIController.GasCashSwitch(true);
		Assert.True(hud.buttonPanel.IsShowing);
		CommonGUIController.GasCashSwitch(false);
		Assert.False(hud.buttonPanel.IsShowing);
	}

	[Fact]
	public void BuyingGasWithCashAfterTheCautionUpdatesTheHud()
	{
		hud.GasStoreButtonTap();
		Assert.True(Host.Run(() => Loaded(hud.gasListController, 3)));
		Assert.Equal("GasPanel", hud.gasCashPanels.CurrentPanelName);
		var rows = Rows(hud.gasListController);
		Assert.Equal(new[] { "Charge 10 gas", "Charge 30 gas", "Charge 50 gas" }, rows.Select(r => Text(r, "TitleText")));
		Assert.Equal(new[] { "1", "3", "5" }, rows.Select(r => Text(r, "CashText")));
		// The third gas item costs 5 cash for 50 gas: cash goes from 50 to 49 and gas fills to 50
		// / 50.
		Item<GasItemController>(rows[2]).SelectButtonTap();
		Assert.Equal("CashCaution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W13), Data("message"));
		Assert.Equal<object>(5, Data("cash"));
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => User.Cash() == 49));
		Assert.Equal(50, Convert.ToInt32(Sent("company/buy_gas")["gas"]));
		Assert.Equal(new[] { "50 / 50", "49" }, new[] { hud.gasText.Text, hud.cashText.Text });
		Assert.Null(Host.TopAlert());
	}

	[Fact]
	public void GasListThatFailedIsAskedAgainWhenTheStoreOpensAgain()
	{
		// The cached gas list is dropped so opening the store has to ask the server.
		GameModels.company.ClearCache("company/list_gas"); // as after a start: no list asked yet
		Host.Server.SetReply("company/list_gas", "{\"status\":\"error\",\"error\":\"ServerError\",\"message\":\"Try again later\"}");
		Host.Server.ClearRequests();
		hud.GasStoreButtonTap();
		// Host.Settle must also report true after the failed reply, and the input must be
		// unlocked.
		Assert.True(Host.Run(() => Host.Methods().Contains("company/list_gas")) && Host.Settle());
		Assert.False(UIManager.instance.InputLocked);
		Host.Server.ResetReplies();
		hud.GasCloseButtonTap();
		// Waits 0.6 seconds of game time after closing before the store is opened again.
		float end = Time.time + 0.6f;
		Host.Run(() => Time.time >= end);
		hud.GasStoreButtonTap();
		Assert.True(Host.Run(() => Loaded(hud.gasListController, 3)));
		// The failed list was not cached: reopening asks company/list_gas a second time.
		Assert.Equal(2, Host.Methods().Count(m => m == "company/list_gas"));
	}

	[Fact]
	public void ShortCashForGasOpensTheCashErrorWhoseYesOpensTheCashStore()
	{
		hud.GasStoreButtonTap();
		Assert.True(Host.Run(() => Loaded(hud.gasListController, 3)));
		// Four cash is one short of the 5 the item costs, so the buy is refused before any
		// company/buy_gas request.
		User.Cash(4);
		Item<GasItemController>(Rows(hud.gasListController)[2]).SelectButtonTap();
		AlertController.GetInstance().YesButtonTap();
		Assert.Equal("CashError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W28), Data("message"));
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => Loaded(hud.cashListController, 3)));
		Assert.Equal("CashPanel", hud.gasCashPanels.CurrentPanelName);
		Assert.DoesNotContain("company/buy_gas", Host.Methods());
	}

	/// <summary>
	/// Listener object for EventDispatcher, which calls Got by name with the purchased cash amount.
	/// </summary>
	public class PurchaseEvents { public List<int> cash = new List<int>(); public void Got(int n) { cash.Add(n); } }

	[Fact]
	public void BuyingCashIsUnpaidUntilTheStoreAnswersPaidThenTheServerIsToldAndTheCashAnnounced()
	{
		// Billing setup is requested during the boot, and the purchase manager status reads 1.
		Assert.NotEmpty(AndroidActivity.CallsNamed("setupBillingService"));
		Assert.Equal(1, User.PurchaseManagerStatus());
		hud.CashStoreButtonTap();
		Assert.True(Host.Run(() => Loaded(hud.cashListController, 3)));
		var rows = Rows(hud.cashListController);
		Assert.Equal(new[] { "Charge 10 Cash", "Charge 40 Cash", "Charge 90 Cash" }, rows.Select(r => Text(r, "TitleText")));
		var events = new PurchaseEvents();
		EventDispatcher.addEventListener("purchaseCompleted", events, "Got");
		try {
			int failed = Engine.LogLines.Count(l => l.Contains("PM.onPurchaseFailed"));
			Item<CashItemController>(rows[1]).SelectButtonTap();
			// The second item buys product cash40, so the store is given "cash40".
			Assert.Equal(new object[] { "cash40" }, AndroidActivity.CallsNamed("purchase").Last().Args);
			// The purchase first fails; three more frames show that a failure sends nothing to the
			// server, raises no event and leaves cash at 50.
			Assert.True(Host.Run(() => Engine.LogLines.Count(l => l.Contains("PM.onPurchaseFailed")) > failed));
			Engine.RunFrames(3);
			Assert.DoesNotContain("company/purchase/android", Host.Methods());
			Assert.Empty(events.cash);
			Assert.Equal(50, User.Cash());

			string json = "{\"orders\":[{\"productId\":\"cash40\",\"orderId\":\"o1\"}]}";
			// Only a paid answer, with a signature and order JSON, raises purchaseCompleted with
			// 40 and tells company/purchase/android.
			AndroidActivity.AnswerPurchasePaid("sig-1", json);
			Assert.True(Host.Run(() => events.cash.Count > 0));
			Assert.Equal(new[] { 40 }, events.cash);
			var sent = Sent("company/purchase/android");
			Assert.Equal("sig-1", sent["sig"]);
			// The order JSON is passed on unchanged as a string.
			Assert.Equal(json, sent["json"]);
		} finally {
			// Removed in finally so the listener does not outlive the test.
			EventDispatcher.removeEventListener("purchaseCompleted", events, "Got");
		}
	}

	[Fact]
	public void CashExpirationsListTheDatesAndDetailsOpenTheWebView()
	{
		hud.NaviCashExpiresButtonTap();
		var list = hud.cashExpireListController;
		Assert.True(Host.Run(() => Loaded(list, 2)));
		Assert.Equal(new[] { "Jan.31,2030", "Mar.31,2030" }, Rows(list).Select(r => Text(r, "DateText")));
		Assert.Equal(new[] { "10", "40" }, Rows(list).Select(r => Text(r, "CashText")));
		// The from and to texts show the first and the last expiry date.
		Assert.Equal(new[] { "Jan.31,2030", "Mar.31,2030" }, new[] { list.fromText.Text, list.toText.Text });
		hud.NaviMoreDetailsButtonTap();
		// More details opens the cash expiry page in the web view with the title "Terms of
		// Service".
		Assert.Equal(new object[] { OpenURLManager.CASH_EXPIRES, "Terms of Service" }, AndroidActivity.CallsNamed("webViewGet").Last().Args);

		// A failed reply leaves the list empty and the input free.
		Host.Server.SetReply("user/cash_expirations", "{\"status\":\"error\",\"error\":\"ServerError\",\"message\":\"Try again later\"}");
		Host.Server.ClearRequests();
		hud.NaviCashExpiresButtonTap();
		Assert.True(Host.Run(() => Host.Methods().Contains("user/cash_expirations")) && Host.Settle());
		Assert.False(UIManager.instance.InputLocked);
		// The list that showed two rows is left empty after the failed reply.
		Assert.Empty(Rows(list));
	}
}
