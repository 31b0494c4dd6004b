// Jobs GFT-1 … GFT-4, NEWS-1, NEWS-2: gifts and news, and their error paths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scenes;

/// <summary>
/// Each test opens a World with using, so its Dispose runs when the test ends, even after a failed
/// assert, and undoes what the test changed before the next test meets the same booted player.
/// </summary>
public class GiftNewsTests
{
	// Puts back what a test changes: the player's figures and notifications, the scene, the objects it made.
	sealed class World : IDisposable
	{
		/// <summary>
		/// Objects a test made outside any scene load; Dispose destroys each of them, while scenes
		/// loaded by moves are handled separately in Dispose.
		/// </summary>
		public readonly List<GameObject> Roots = new List<GameObject>();
		/// <summary>
		/// The player's figures as they stood when the World was made; loaded is the number of
		/// scenes loaded so far, which Dispose compares against to tell whether the test loaded any
		/// scene.
		/// </summary>
		readonly int coin, cash, gas, exp, credit, partners, cheer, log, area, loaded = Engine.LoadedScenes.Count;
		readonly SceneController.TypeChange type = SceneController.typeChange;
		/// <summary>
		/// A copy of the user's notification list, so changes the test makes to the user's own list
		/// do not reach what Dispose puts back.
		/// </summary>
		readonly List<UpdateModel.BaseUpdate> notes;
		readonly string scene, before;
		/// <summary>
		/// The list reference itself is kept, so a test that assigns a new Teasers list, as the
		/// gift test does, gets the earlier list back.
		/// </summary>
		readonly List<UserModel.User> teasers = MapGlobalController.Teasers;

		public World()
		{
			// Boots the session the first time; later Worlds only wait for replies still in
			// flight, so each test starts from the same signed-in player on the map.
			Host.Boot();
			var u = GameModels.user;
			coin = u.Coin(); cash = u.Cash(); gas = u.Gas(); exp = u.Exp(); credit = u.Credit(); partners = u.Partners(); cheer = u.CheerCount();
			notes = new List<UpdateModel.BaseUpdate>(u.Notifications());
			scene = SceneController.currentScene; before = SceneController.beforeScene;
			log = SceneController.SceneLog.Get().Count; area = AreaDataModel.GetAreaID();
			// Cleared after the figures are read, so Count and Sent in a test see only the
			// requests that test caused.
			Host.Server.ClearRequests();
		}

		public void Dispose()
		{
			// Waits out replies still in flight first, so none lands after the figures below are
			// restored and changes them again.
			Host.Settle();
			foreach (var go in Roots) UnityEngine.Object.Destroy(go);
			// Scenes were loaded: back to the player's own map, as a move to the map does.
			if (Engine.LoadedScenes.Count > loaded) {
				// n is taken before the move; the wait asks for two more loads, MapGUIScene and
				// MapScene, the pair the tests see a move to the map load.
				int n = Engine.LoadedScenes.Count;
				SceneController.OfficeToMap();
				Host.Run(() => Engine.LoadedScenes.Count >= n + 2);
			}
			// Replies a test replaced with SetReply go back to the server's defaults.
			Host.Server.ResetReplies();
			// Any alert a test left open is closed, so TopAlert starts empty in the next test.
			AlertController.GetInstance().CloseAllAlert();
			var u = GameModels.user;
			u.Coin(coin); u.Cash(cash); u.Gas(gas); u.Exp(exp); u.Credit(credit); u.Partners(partners); u.CheerCount(cheer);
			// The saved notifications go back both on the user and in storage, through SetNotes.
			SetNotes(notes);
			var l = SceneController.SceneLog.Get();
			// Drops the scene log entries added since the World was made; the log must not be
			// shorter than at the start, as a negative count would throw.
			l.RemoveRange(log, l.Count - log);
			// Restored after the move above, so the names and change type that move set are
			// overwritten with the saved ones.
			SceneController.currentScene = scene; SceneController.beforeScene = before; SceneController.typeChange = type;
			AreaDataModel.SetAreaID(area);
			MapGlobalController.Teasers = teasers;
			// GiftScene's builder, registered by EnterGiftScene, is removed so a later load of
			// that name does not run this file's builder.
			Engine.SceneBuilders.Remove("GiftScene");
			// One frame so the destroyed objects and restored state settle before the next test.
			Engine.Frame();
		}
	}

	/// <summary>
	/// The user gets its own copy of list while the given list is saved, so later edits to one list
	/// do not show in the other.
	/// </summary>
	static void SetNotes(List<UpdateModel.BaseUpdate> list)
	{
		GameModels.user.Notifications(new List<UpdateModel.BaseUpdate>(list));
		UpdateModel.SaveNotifications(list);
	}

	/// <summary>
	/// The component of type T at path under row i of a scroll list.
	/// </summary>
	static T Part<T>(UIScrollList list, int i, string path) where T : Component { return Item(list, i).Find(path).GetComponent<T>(); }

	/// <summary>
	/// Counts the server's recorded requests with that method name; the World cleared them, so the
	/// count covers only this test.
	/// </summary>
	static int Count(string method) { return Host.Methods().Count(m => m == method); }

	/// <summary>
	/// A gift list with its scroll list and two row templates: GiftItem with a name and coin text,
	/// and GiftLockItem, whose CoinCashText and RequiresLevelText the tests read for the fourth
	/// gift.
	/// </summary>
	static GiftListController GiftList(Transform t)
	{
		var gifts = Make<GiftListController>(t, "GiftList:GiftListController");
		gifts.list = Make<UIScrollList>(gifts.transform, "List:UIScrollList");
		gifts.listItem = Row(t, "GiftItem", "GiftItemController:GiftItemController", "IconBox", "NameText:SpriteText", "CoinText:SpriteText", "Size:PackedSprite");
		gifts.listLockItem = Row(t, "GiftLockItem", "GiftLockItemController:GiftLockItemController", "IconBox", "NameText:SpriteText", "CoinCashText:SpriteText", "RequiresLevelText:SpriteText");
		return gifts;
	}

	// What GiftScene holds; entered as the office's Gift button does.
	static GiftController EnterGiftScene()
	{
		// Assigned only inside the builder, so it stays null until the move actually loads
		// GiftScene; the wait below depends on that.
		GiftController gift = null;
		// The builder runs when a scene of this name loads; World.Dispose removes it again.
		Engine.SceneBuilders["GiftScene"] = () => {
			var root = Make(null, "GiftScene");
			var t = root.transform;
			gift = root.AddComponent<GiftController>();
			gift.shield = Make(t, "Shield").transform;
			gift.panels = Make<UIPanelManager>(t, "Panels:UIPanelManager");
			gift.naviPanels = Make<UIPanelManager>(t, "NaviPanels:UIPanelManager");
			// The screen's panels, told apart by name through CurrentPanelName: the gift list, the
			// partner list and the animation shown after a send.
			foreach (string p in new[] { "GiftPanel", "GiftPartnerPanel", "AnimePanel" }) Make(gift.panels.transform, p + ":UIPanel");
			foreach (string p in new[] { "NaviGiftPanel", "NaviGiftPartnerPanel" }) Make(gift.naviPanels.transform, p + ":UIPanel");
			gift.giftListController = GiftList(t);
			var partners = gift.giftPartnerListController = Make<GiftPartnerListController>(t, "GiftPartnerList:GiftPartnerListController");
			partners.list = Make<UIScrollList>(partners.transform, "List:UIScrollList");
			partners.emptyListObject = Make(t, "EmptyList").transform;
			var row = partners.listItem = Row(t, "GiftPartnerItem", "GiftPartnerItemController:GiftPartnerItemController", "PartnerText:SpriteText",
				"ImageBox", "UsedBack", "SelectButton:UIStateToggleBtn", "NotSelectLabel:SpriteText", "Online");
			// The toggle calls SelectButtonTap by name on the row's controller, so a Tap on a
			// row's SelectButton reaches that row's controller.
			var toggle = row.transform.Find("SelectButton").GetComponent<UIStateToggleBtn>();
			toggle.scriptWithMethodToInvoke = row.transform.Find("GiftPartnerItemController").GetComponent<GiftPartnerItemController>();
			toggle.methodToInvoke = "SelectButtonTap";
			gift.giftAlertController = Make<GiftAlertController>(t, "GiftAlert:GiftAlertController");
			gift.giftDoneAnime = Make<Animation>(t, "GiftDoneAnime:Animation");
			// Set active only once every field above is wired.
			root.active = true;
		};
		// The move the office's Gift button makes; it loads GiftScene and so runs the builder.
		SceneController.OfficeToGift();
		// Ready when the builder has run, the gift/list reply has filled four rows and the move
		// has unlocked input.
		Assert.True(Host.Run(() => gift != null && gift.giftListController.ListCount() == 4 && !UIManager.instance.InputLocked));
		Assert.Contains("GiftScene", Engine.LoadedScenes);
		return gift;
	}

	// The news part of MapGUIScene.
	static NewsController NewsScene(World w)
	{
		// Not loaded as a scene: the root goes into the World's Roots so Dispose destroys it.
		var root = Make(null, "TestNewsGUI");
		w.Roots.Add(root);
		var t = root.transform;
		var news = root.AddComponent<NewsController>();
		news.newsPanel = Make<UIInteractivePanel>(t, "NewsPanel:UIInteractivePanel");
		news.newsButton = Make<UIButton>(t, "NewsButton:UIButton");
		news.okAllButton = Make<UIBtnChangePanel>(t, "OkAllButton:UIBtnChangePanel:Animation");
		news.countText = Make<SpriteText>(t, "CountText:SpriteText");
		var list = news.newsListController = NewsList(t);
		root.active = true;
		// One frame so the controller starts before a test reads or taps it.
		Engine.Frame();
		return news;
	}

	/// <summary>
	/// rows is the number of list rows the opened panel must show before the test goes on.
	/// </summary>
	static NewsController OpenNews(World w, int rows)
	{
		var news = NewsScene(w);
		news.NewsButtonTap();
		// Panel, row count and unlocked input are waited for together, so taps after this reach a
		// filled, idle list.
		Assert.True(Host.Run(() => news.newsPanel.IsShowing && news.newsListController.ListCount() == rows && !UIManager.instance.InputLocked));
		return news;
	}

	/// <summary>
	/// The tests read this x as the button's state: -100 with no notifications, -48 once there are
	/// some.
	/// </summary>
	static float ButtonX(NewsController news) { return news.newsButton.transform.localPosition.x; }

	static void Listener(World w)
	{
		// Made, and put in Roots for destruction, only when no listener exists; the tests that
		// push server updates call this first.
		if (ServerUpdateListener.getInstance() == null) w.Roots.Add(new GameObject("ServerUpdateListener").AddComponent<ServerUpdateListener>().gameObject);
	}

	static List<string> StoredTypes()
	{
		// Reads the saved notifications, each a Hashtable, and returns their type strings in
		// stored order.
		return UpdateModel.LoadNotifications().Cast<Hashtable>().Select(h => (string)h["type"]).ToList();
	}

	[Fact]
	public void GiftScreenListsGiftsAndSendsTheChosenOneToTheTickedPartner()
	{
		using var w = new World();
		// Bobby becomes the only wandering user; the partner list below shows him first and Alice
		// second.
		MapGlobalController.Teasers = new List<UserModel.User> { new UserModel.User(new Hashtable { { "id", "u2002" }, { "name", "Bobby" } }) };
		var gift = EnterGiftScene();
		var gifts = gift.giftListController.list;
		// The first three rows are GiftItem rows read as name and coin text; "FREE" is the first
		// gift's price text.
		Assert.Equal(new[] { "Gas x10 FREE", "Help Ticket 100", "Flower Bed 200" }, Enumerable.Range(0, 3).Select(i => Text(gifts, i, "NameText") + " " + Text(gifts, i, "CoinText")));
		Assert.Equal("Fountain 5 8", Text(gifts, 3, "NameText") + " " + Text(gifts, 3, "CoinCashText") + " " + Text(gifts, 3, "RequiresLevelText"));

		// Row 2 costs 200 coin: the tap first asks with a CoinCaution whose data carries that
		// price.
		Part<GiftItemController>(gifts, 2, "GiftItemController").SelectButtonTap();
		Assert.Equal("CoinCaution", Host.TopAlert()["type"]);
		Assert.Equal(200, ((Hashtable)Host.TopAlert()["data"])["coin"]);
		// Yes asks the server for partners; the limit 999 reads back as the double 999.0 from the
		// sent JSON.
		AlertController.GetInstance().YesButtonTap();
		var partners = gift.giftPartnerListController.list;
		Assert.True(Host.Run(() => partners.Count == 2));
		Assert.Equal("GiftPartnerPanel", gift.panels.CurrentPanelName);
		Assert.Equal(999.0, Sent("partner/list_by_gift")["limit"]);
		Assert.Equal(new[] { "Bobby", "Alice" }, new[] { Text(partners, 0, "PartnerText"), Text(partners, 1, "PartnerText") });

		// Ticks row 1, Alice (u2001), through its toggle; a frame passes so the selection lands
		// before the send.
		Part<UIStateToggleBtn>(partners, 1, "SelectButton").Tap();
		Engine.Frame();
		// Sending switches to the animation panel and takes the 200-coin price off, leaving 1300,
		// with one gift/send for gift 3 to u2001.
		gift.SendGiftButtonTap();
		Assert.Equal("AnimePanel", gift.panels.CurrentPanelName);
		Assert.True(gift.giftDoneAnime.isPlaying);
		Assert.True(Host.Run(() => GameModels.user.Coin() == 1300));
		Assert.Equal(1, Count("gift/send"));
		Assert.Equal(3.0, Sent("gift/send")["gift"]);
		Assert.Equal("u2001", Sent("gift/send")["partner"]);
		// Afterwards the gift list is asked for again (the second gift/list) and the screen is
		// back on GiftPanel with four rows.
		Assert.True(Host.Run(() => Count("gift/list") == 2 && gift.panels.CurrentPanelName == "GiftPanel" && gift.giftListController.ListCount() == 4));
	}

	[Fact]
	public void GiftsOfASpecialDecorationAreListedWithTheirSize()
	{
		using var w = new World();
		// Decoration ids 1 and 2 in the gift/list reply both become 101; row 2's Size sprite then
		// shows frame 1.
		Host.Server.SetReply("gift/list", Host.Server.GetReply("gift/list").Replace("\"decoration_id\":1,", "\"decoration_id\":101,").Replace("\"decoration_id\":2,", "\"decoration_id\":101,"));
		var gift = EnterGiftScene();
		Assert.Equal(1, Part<PackedSprite>(gift.giftListController.list, 2, "Size").CurrentFrame);
	}

	[Fact]
	public void ShortCoinOpensTheCoinErrorAndLeavesThePartnersUnasked()
	{
		using var w = new World();
		var gift = EnterGiftScene();
		// 150 coin is less than row 2's 200-coin price.
		GameModels.user.Coin(150);
		Part<GiftItemController>(gift.giftListController.list, 2, "GiftItemController").SelectButtonTap();
		// Yes on the caution finds the coin short: a CoinError with word W27 takes its place.
		AlertController.GetInstance().YesButtonTap();
		Assert.Equal("CoinError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W27), ((Hashtable)Host.TopAlert()["data"])["message"]);
		// OK closes it and no alert is left; the partner list was never asked for and the gift
		// panel stays.
		AlertController.GetInstance().OkButtonTap();
		Assert.Null(Host.TopAlert());
		Engine.Frame();
		Assert.Equal(0, Count("partner/list_by_gift"));
		Assert.Equal("GiftPanel", gift.panels.CurrentPanelName);
	}

	[Fact]
	public void GiftFromThePartnersMapIsSentAndClosesThePanel()
	{
		using var w = new World();
		// The send below goes to this user's id, u2001.
		GameModels.partner_user = new UserDataModel();
		GameModels.partner_user.UserId("u2001");
		// The partner map's top panel built by hand, with the gift panel and its send controller
		// inside; the root is in Roots for the World to destroy.
		var root = Make(null, "TestPartnerMapGUI");
		w.Roots.Add(root);
		var t = root.transform;
		var top = root.AddComponent<MapTopPartnerController>();
		top.windowsPanel = Make<UIInteractivePanel>(t, "WindowsPanel:UIInteractivePanel");
		top.giftPanel = Make<UIInteractivePanel>(t, "GiftPanel:UIInteractivePanel");
		top.backButton = Make(t, "BackButton:Animation");
		top.sendGiftButton = Make(t, "SendGiftButton:Animation");
		top.creditText = Make<SpriteText>(t, "CreditText:SpriteText");
		top.cheerText = Make<SpriteText>(t, "CheerText:SpriteText");
		top.expBar = Make(t, "ExpBar").transform;
		var send = Make<MapTopPartnerGiftController>(top.giftPanel.transform, "Gift:MapTopPartnerGiftController");
		send.giftListController = GiftList(send.transform);
		send.giftAlertController = Make<GiftAlertController>(send.transform, "GiftAlert:GiftAlertController");
		send.animePanel = Make<UIInteractivePanel>(send.transform, "AnimePanel:UIInteractivePanel");
		send.giftDoneAnime = Make<Animation>(send.transform, "GiftDoneAnime:Animation");
		root.active = true;
		// The send button's list of played animations, held by reference so later entries show up.
		var played = top.sendGiftButton.animation.played;
		// Ready when the send button has played its entrance animation and the list shows three
		// gifts.
		Assert.True(Host.Run(() => played.Contains("NextButtonAnime") && send.giftListController.ListCount() == 3));

		top.NaviSendGiftButtonTap();
		Assert.True(top.giftPanel.IsShowing);
		// Row 1 costs 100 coin; Yes on its caution sends at once, with no partner list, to
		// partner_user.
		Part<GiftItemController>(send.giftListController.list, 1, "GiftItemController").SelectButtonTap();
		Assert.Equal(100, ((Hashtable)Host.TopAlert()["data"])["coin"]);
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => send.animePanel.IsShowing));
		Assert.Equal(2.0, Sent("gift/send")["gift"]);
		Assert.Equal("u2001", Sent("gift/send")["partner"]);
		// The panel then closes: the button's dismiss animation is the last played, the animation
		// panel is hidden and the list emptied.
		Assert.True(Host.Run(() => !top.giftPanel.IsShowing));
		Assert.Equal("NextButtonAnimeDismiss", played.Last());
		Assert.False(send.animePanel.IsShowing);
		Assert.Equal(0, send.giftListController.ListCount());
		// The partner this test set goes with it (no map of theirs was loaded to take it away).
		GameModels.partner_user = null;
	}

	[Fact]
	public void GiftOfferInTheNewsIsAcceptedOrRejected()
	{
		using var w = new World();
		// Four news rows, of which row 3 and row 0 are gift offers, from Alice and from Bobby.
		var news = OpenNews(w, 4);
		var rows = news.newsListController.list;
		Assert.Equal("[#e12f2f]GIFT [#333333]Gas x10", Text(rows, 3, "TitleText"));
		Assert.Equal("Alice", Text(rows, 3, "NameText"));
		// Row 3's icon is a sprite, read as its anim and frame; row 0's icon instead holds one
		// child object.
		Assert.Equal("Item 1", Part<PackedSprite>(rows, 3, "Icon").CurrentAnim + " " + Part<PackedSprite>(rows, 3, "Icon").CurrentFrame);
		Assert.Equal("[#e12f2f]GIFT [#333333]Flower Bed", Text(rows, 0, "TitleText"));
		Assert.Equal("Bobby", Text(rows, 0, "NameText"));
		Assert.Equal(1, Part<Transform>(rows, 0, "Icon").childCount);

		// Accept sends gift/accept for offer g1; the row's label turns to Label 0 and gas rises to
		// 50.
		NewsItem(news, 3).AcceptButtonTap();
		Assert.True(Host.Run(() => Label(news, 3) == "Label 0"));
		Assert.Equal("g1", Sent("gift/accept")["offer"]);
		Assert.Equal(50, GameModels.user.Gas());

		// Reject asks first with a Caution (W38); Yes sends gift/reject with user_gift g2 and
		// labels the row Label 1.
		NewsItem(news, 0).RejectButtonTap();
		Assert.Equal("Caution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W38), ((Hashtable)Host.TopAlert()["data"])["message"]);
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => Label(news, 0) == "Label 1"));
		Assert.Equal(1, Count("gift/reject"));
		Assert.Equal("g2", Sent("gift/reject")["user_gift"]);
		// Row 1 keeps no label, and once both offers are handled no gift_offer stays stored.
		Assert.Null(Label(news, 1));
		Assert.DoesNotContain("gift_offer", StoredTypes());
	}

	[Fact]
	public void RefundedGiftShowsTheNewsButtonAndGivesTheCoinBack()
	{
		using var w = new World();
		Listener(w);
		// No notifications, so the news button waits at its hidden x.
		SetNotes(new List<UpdateModel.BaseUpdate>());
		var news = NewsScene(w);
		Assert.True(Host.Run(() => ButtonX(news) == -100f));
		int coin = GameModels.user.Coin();
		// A gift_refunded update pushed by the server; the listener from Listener(w) takes it, the
		// button comes in and the refund alone is stored.
		Host.Server.Push("{\"type\":\"gift_refunded\",\"coin\":1700,\"refunded_coin\":200,\"time\":1700000500}");
		Assert.True(Host.Run(() => ButtonX(news) == -48f));
		Assert.Equal(new[] { "gift_refunded" }, StoredTypes());

		// Opening the list shows two rows, adds the 200 refunded coin to the coin read before the
		// push and leaves the two gift offers stored.
		news.NewsButtonTap();
		Assert.True(Host.Run(() => news.newsPanel.IsShowing && news.newsListController.ListCount() == 2));
		Assert.Equal(coin + 200, GameModels.user.Coin());
		Assert.Equal("2", news.countText.Text);
		Assert.Equal(new[] { "gift_offer", "gift_offer" }, StoredTypes());
	}

	[Fact]
	public void NewsButtonShowsWithNotificationsAndTheListPagesTenRows()
	{
		using var w = new World();
		Listener(w);
		// The current notifications, kept to be put back once the scene has seen an empty list.
		var kept = new List<UpdateModel.BaseUpdate>(GameModels.user.Notifications());
		SetNotes(new List<UpdateModel.BaseUpdate>());
		var news = NewsScene(w);
		Assert.True(Host.Run(() => ButtonX(news) == -100f));
		// Put back after the button has hidden, so each push adds to them: after push i the user
		// holds 3 + i.
		SetNotes(kept);
		for (int i = 1; i <= 9; i++) {
			// Nine partner_accepted updates, pa1 to pa9 from users P1 to P9.
			Host.Server.Push("{\"type\":\"partner_accepted\",\"offer_id\":\"pa" + i + "\",\"user\":{\"id\":\"u500" + i + "\",\"name\":\"P" + i + "\",\"image\":\"1\"}}");
			// Host.Run checks the condition before the loop goes on, so i is read at its value for
			// this push.
			Assert.True(Host.Run(() => GameModels.user.Notifications().Count == 3 + i));
		}
		Assert.True(Host.Run(() => ButtonX(news) == -48f));

		news.NewsButtonTap();
		var rows = news.newsListController.list;
		// Eleven rows: ten news rows and a More row at index 10, while the count text gives 13 in
		// all.
		Assert.True(Host.Run(() => news.newsPanel.IsShowing && rows.Count == 11 && !UIManager.instance.InputLocked));
		Assert.Equal("13", news.countText.Text);
		// Row 1 shows P9, the last user pushed, with word W81.
		Assert.Equal("[#333333]" + Word(WordManager.W81), Text(rows, 1, "TitleText"));
		Assert.Equal("P9", Text(rows, 1, "NameText"));
		Assert.Equal(-1f, Part<Transform>(rows, 10, "MoreButton").localPosition.z);

		// More replaces its own row with the remaining news: 11 - 1 + 3 = 13 rows, the last a gift
		// offer.
		NewsItem(news, 10).MoreButtonTap();
		Assert.Equal(13, rows.Count);
		Assert.Equal("[#333333]" + Word(WordManager.W76), Text(rows, 10, "TitleText"));
		Assert.Equal("[#e12f2f]GIFT [#333333]Gas x10", Text(rows, 12, "TitleText"));

		// Closing hides the panel and clears every row.
		news.CloseButtonTap();
		Assert.False(news.newsPanel.IsShowing);
		Assert.Equal(0, rows.Count);
	}

	[Fact]
	public void NewsRowButtonsActOnTheirRowAndOkAllOnRowsWithoutReject()
	{
		using var w = new World();
		var news = OpenNews(w, 4);
		var rows = news.newsListController.list;
		// Opening has played the OK-all button's animation last.
		Assert.Equal("OkAllButtonAnime", news.okAllButton.animation.played.Last());

		// OK-all accepts relay offer ro1 on row 1, which then shows +10 exp and +3 trust; row 2 is
		// left without a label.
		news.OkAllButtonTap();
		Assert.True(Host.Run(() => Label(news, 1) == "Label 2"));
		Assert.Equal("ro1", Sent("relay/accept")["offer"]);
		Assert.Equal("+10", Text(rows, 1, "GetPoint/ExpText"));
		Assert.Equal("+3", Text(rows, 1, "GetPoint/TrustText"));
		Assert.Null(Label(news, 2));

		// Row 2's own accept sends partner/accept for po2; the two gift offers are what stays
		// stored.
		NewsItem(news, 2).AcceptButtonTap();
		Assert.True(Host.Run(() => Label(news, 2) == "Label 0"));
		Assert.Equal("po2", Sent("partner/accept")["offer"]);
		Assert.Equal(new[] { "gift_offer", "gift_offer" }, StoredTypes());

		// A partner the server cannot give: the news stays, with nothing thrown.
		int lines = Engine.LogLines.Count, n = Engine.LoadedScenes.Count;
		// partner/get fails for the GoMap tap: no scene loads and no line after the mark mentions
		// an exception.
		Host.Server.SetReply("partner/get", "{\"status\":\"error\",\"message\":\"no such user\"}");
		NewsItem(news, 3).GoMapButtonTap();
		Assert.True(Host.Settle());
		Assert.Equal(n, Engine.LoadedScenes.Count);
		Assert.DoesNotContain(Engine.LogLines.Skip(lines), l => l.Contains("Exception"));
		Host.Server.ResetReplies();
		// With the default reply the same tap opens Alice's map: MapGUIScene and MapScene load and
		// partner/get and shipping/list carry her id.
		ToMap(MapTests.BuildMapScene, null, NewsItem(news, 3).GoMapButtonTap);
		Assert.Equal(new[] { "MapGUIScene", "MapScene" }, Engine.LoadedScenes.Skip(n));
		Assert.Equal("u2001", Sent("partner/get")["partner"]);
		Assert.Equal("u2001", Sent("shipping/list")["partner"]);
		Assert.Equal("u2001", GameModels.partner_user.UserId());
		// Back, as the partner top menu does: the partner's map goes and takes the partner with it.
		ToMap(MapTests.BuildMapScene, null, SceneController.PartnerMapToMap);
		Assert.Null(GameModels.partner_user);
	}

	[Fact]
	public void PurchaseConfirmedWhileAwayShowsOnceAndOkAllAcceptsEachHelpRequestOnce()
	{
		using var w = new World();
		// No notifications at the start, so only what the init reply gives shows in the list.
		SetNotes(new List<UpdateModel.BaseUpdate>());
		string po = "{\"type\":\"partner_offer\"";
		// A cash_added entry and a second relay offer, ro2, go into the init reply's list just
		// before its first partner_offer entry.
		Host.Server.SetReply("init", Host.Server.GetReply("init").Replace(po,
			"{\"type\":\"cash_added\",\"added_cash\":1200,\"cash\":1250},{\"type\":\"relay_offer\",\"offer_id\":\"ro2\",\"user\":{\"id\":\"u2001\"}}," + po));
		int n = Engine.LoadedScenes.Count;
		// A fresh sign-in through the login scene, which reads the changed init reply; reaching
		// the map may take up to 60 seconds.
		w.Roots.Add(HostScenes.LoginScene(true, "TestLoginScene").gameObject);
		Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(n).Contains("MapScene"), 60f));
		var news = OpenNews(w, 6);
		var titles = Enumerable.Range(0, 6).Select(i => Text(news.newsListController.list, i, "TitleText"));
		// The purchase row shows exactly once among the six.
		Assert.Equal(1, titles.Count(t => t == "'1,200 Cash' purchase completed successfully."));

		// OK-all accepts each relay offer once, in order: ro1 then ro2, read from the JSON of the
		// relay/accept requests.
		news.OkAllButtonTap();
		Assert.True(Host.Settle());
		Assert.Equal(new[] { "ro1", "ro2" }, Host.Server.Requests.Where(r => r.method == "relay/accept").Select(r => (string)((Hashtable)JSON.JsonDecode(r.json))["offer"]));
	}
}
