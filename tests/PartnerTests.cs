// Jobs RLY-1 … RLY-4, PRT-1 … PRT-6: help tickets, relays and partners, and their error paths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scenes;

public class PartnerTests : IDisposable
{
	/// <summary>
	/// Two partner records reused by the `partner/list_by_quest` reply and, judging by the office
	/// test, by the partner list as well. Both have `is_available` true, so only online status
	/// decides their order. With u2002 online, u2002 (credit 35) is listed before u2001 (credit
	/// 80), even though u2001 comes first in the reply.
	/// </summary>
	const string Alice = "{\"id\":\"u2001\",\"name\":\"Alice\",\"image\":\"1\",\"level\":6,\"credit\":80,\"remaining_cheer_count\":30,\"opened_areas\":[99],\"is_available\":true}";
	const string Bobby = "{\"id\":\"u2002\",\"name\":\"Bobby\",\"image\":\"2\",\"level\":4,\"credit\":35,\"remaining_cheer_count\":30,\"opened_areas\":[99],\"is_available\":true}";
	/// <summary>
	/// Every object made by `Root`, plus the map scene's parent added by `Map`, goes here so that
	/// `Dispose` can destroy it.
	/// </summary>
	readonly List<GameObject> roots = new List<GameObject>();
	readonly List<UserModel.User> teasers;
	/// <summary>
	/// Field initializers run before the constructor body, so this value is read before
	/// `Host.Boot`. `Dispose` writes it back because one test moves `CurrentTime` to force a teaser
	/// refresh.
	/// </summary>
	readonly float teaserTime = MapGlobalController.CurrentTime;
	readonly List<UpdateModel.BaseUpdate> notes;
	/// <summary>
	/// A snapshot of the user's counters, put back by `Dispose`. `partners` is also the baseline
	/// for the `partners + 1` assertions.
	/// </summary>
	readonly int tickets, partners, exp, credit, coin, level, gas, maxGas, nextExp, currExp;
	/// <summary>
	/// A copy is needed because claim and push tests add and remove entries in the user's own
	/// dictionary. `Dispose` clears that dictionary and refills it in place rather than assigning a
	/// new one.
	/// </summary>
	readonly Dictionary<string, RelayModel.Claimable> claimable;
	/// <summary>
	/// Records the `MapTopEvent` and `MapResultsLevelupEvent` it receives. Tests check the last
	/// one, such as "SHIPPING" or "RESULTS", to see which screen the map returned to.
	/// </summary>
	readonly Probe probe;
	/// <summary>
	/// Set only by `AddPartnerGUI`. `Dispose` hands `addWas` back to `common` only when this is
	/// set.
	/// </summary>
	CommonGUIController common;
	AddPartnerController addWas;

	// Boots once and keeps what a test may change, put back by Dispose.
	public PartnerTests()
	{
		Host.Boot();
		var u = GameModels.user;
		teasers = MapGlobalController.Teasers;
		// The list is copied because tests insert into and save the user's notification list.
		notes = new List<UpdateModel.BaseUpdate>(u.Notifications());
		tickets = u.HelpTickets(); partners = u.Partners(); exp = u.Exp(); credit = u.Credit(); coin = u.Coin(); level = u.Level();
		gas = u.Gas(); maxGas = u.MaxGas(); nextExp = u.NextLevelExp(); currExp = u.CurrLevelExp();
		claimable = new Dictionary<string, RelayModel.Claimable>(u.ClaimableOffers());
		// The probe is made through `Root`, so it starts inactive and is destroyed by `Dispose`.
		probe = Root("Probe").AddComponent<Probe>();
		foreach (var e in new[] { "MapTopEvent", "MapResultsLevelupEvent" }) EventDispatcher.addEventListener(e, probe, "On");
		// Requests made during boot are cleared, so `Sent`, `AllSent` and `Host.Methods` see only
		// what the test itself triggers.
		Host.Server.ClearRequests();
	}

	public void Dispose()
	{
		// Teardown waits here first, so nothing the test left running can write over the values
		// restored below.
		Host.Settle();
		foreach (var e in new[] { "MapTopEvent", "MapResultsLevelupEvent" }) EventDispatcher.removeEventListener(e, probe, "On");
		// The Unity null check skips objects a test already destroyed. Destroy only takes effect
		// at the end of a frame, which is why a frame is stepped next.
		foreach (var go in roots) if (go) UnityEngine.Object.Destroy(go);
		Engine.Frame();
		if (common) common.addPartnerController = addWas;
		Host.Server.ResetReplies();
		AlertController.GetInstance().CloseAllAlert();
		var u = GameModels.user;
		MapGlobalController.Teasers = teasers; MapGlobalController.CurrentTime = teaserTime;
		// The notifications are restored in memory and saved again, because the news test saves
		// its edited list. Each side gets a fresh copy so the snapshot itself is never changed.
		u.Notifications(new List<UpdateModel.BaseUpdate>(notes));
		UpdateModel.SaveNotifications(notes);
		u.HelpTickets(tickets); u.Partners(partners); u.Exp(exp); u.Credit(credit); u.Coin(coin); u.Level(level);
		u.Gas(gas); u.MaxGas(maxGas); u.NextLevelExp(nextExp); u.CurrLevelExp(currExp);
		// Cleared and refilled in place, so the dictionary returned by `ClaimableOffers()` ends
		// with exactly the entries it had before the test.
		u.ClaimableOffers().Clear();
		foreach (var kv in claimable) u.ClaimableOffers()[kv.Key] = kv.Value;
	}

	/// <summary>
	/// Unity does not call `Awake` or `OnEnable` on an inactive object. Starting inactive lets a
	/// test add components and set their fields first, then activate the object to run that
	/// startup.
	/// </summary>
	GameObject Root(string name)
	{
		var go = new GameObject(name);
		go.active = false;
		roots.Add(go);
		return go;
	}

	/// <summary>
	/// Filters the server's recorded requests by method and decodes each JSON body into a
	/// `Hashtable`. The query is lazy, so each enumeration inside a `Host.Run` condition sees
	/// requests recorded since the last one.
	/// </summary>
	static IEnumerable<Hashtable> AllSent(string method) { return Host.Server.Requests.Where(r => r.method == method).Select(r => (Hashtable)JSON.JsonDecode(r.json)); }

	// What MapGUIScene holds for the shipping screens, with the partner quest's detail open as a quest pick on the map leaves it.
	MapShippingController ShippingGUI()
	{
		var t = Root("TestShippingGUI").transform;
		var s = t.gameObject.AddComponent<MapShippingController>();
		// In names such as "PartnerList:MapListPartnerController", the part before the colon is
		// the child's name and the part after is the component it gets. Later lines find children
		// by the name alone.
		s.headerPanels = Panels(t, "HeaderPanels", "MapQuestPanel", "MapQuestPanel/RouteInfoPanel", "HelpTicketPanel");
		s.panels = Panels(t, "Panels", "MapPartnerDetailPanel", "MapPartnerListPanel");
		s.naviPanels = Panels(t, "NaviPanels", "NaviQuestPanel", "NaviListPanel");
		var partners = s.mapListPartnerController = Fill(Make<MapListPartnerController>(t, "PartnerList:MapListPartnerController"));
		// One template row for the partner list. `SelectButton` and `NotSelectLabel` are the
		// children the tests later tap and read.
		partners.listItem = Row(t, "PartnerItem", "MapListPartnerItemController:MapListPartnerItemController", "PartnerText:SpriteText", "TrustText:SpriteText",
			"ImageBox", "UsedBack", "SelectButton:UIStateToggleBtn", "NotSelectLabel:SpriteText", "Online");
		// The toggle is wired as the inspector would wire it. Without this, tapping a row's
		// `SelectButton` would never reach `SelectButtonTap`, and no partner would be ticked.
		var toggle = partners.listItem.transform.Find("SelectButton").GetComponent<UIStateToggleBtn>();
		toggle.scriptWithMethodToInvoke = partners.listItem.transform.Find("MapListPartnerItemController").GetComponent<MapListPartnerItemController>();
		toggle.methodToInvoke = "SelectButtonTap";
		var machines = s.mapMachineListShippingController = Fill(Make<MapMachineListShippingController>(t, "MachineList:MapMachineListShippingController"));
		machines.machineWindow.gameObject.AddComponent<UIInteractivePanel>();
		s.mapPartnerDetailController = Fill(Make<MapPartnerDetailController>(t, "PartnerDetail:MapPartnerDetailController"));
		s.mapShippingAlertController = Make<MapShippingAlertController>(t, "Alert:MapShippingAlertController");
		// The list panel's button handler sits under `MapPartnerListPanel`. Tests reach it with
		// `GetComponentInChildren` to send tickets or invite friends.
		Make<MapPartnerListPanelController>(s.panels.transform.Find("MapPartnerListPanel"), "Buttons:MapPartnerListPanelController");
		Fill(s);
		// Its objects wake as the map move loads it beside the map scene.
		ToMap(() => roots.Add(new GameObject("MapScene")), () => t.gameObject.active = true);
		// `First` throws if quest 5 is not among the user's available quests. Every shipping test
		// depends on that quest existing.
		var quest = GameModels.user.AvailableQuests().First(q => q.id == 5);
		// This mimics picking the quest on the map. The two assertions confirm that the detail
		// panel opened for quest No.5 before any test goes on.
		EventDispatcher.dispatchEvent("QuestMapSelectEvent", new Hashtable { { "type", "QuestSelect" }, { "value", quest } });
		Assert.Equal("MapPartnerDetailPanel", s.panels.CurrentPanelName);
		Assert.Equal("No.5", s.mapPartnerDetailController.questNoText.Text);
		return s;
	}

	[Fact]
	public void HelpTicketListPagesSortsOnlineFirstAndSendsTheTickedPartners()
	{
		// Only u2002 is in the teaser list, so only that partner counts as online.
		MapGlobalController.Teasers = new List<UserModel.User> { new UserModel.User(new Hashtable { { "id", "u2002" }, { "name", "Bobby" } }) };
		// The reply claims a count of 3 but carries two partners, so the list must ask for a
		// second page.
		Host.Server.SetReply("partner/list_by_quest", "{\"status\":\"ok\",\"count\":3,\"partners\":[" + Alice + "," + Bobby + "]}");
		var s = ShippingGUI();
		s.mapPartnerDetailController.HelpTicketButtonTap();
		// The second page, asked once the first has come: one more partner, who can't help.
		Assert.True(Host.Run(() => AllSent("partner/list_by_quest").Count() == 1));
		System.Threading.Thread.Sleep(100);
		Host.Server.SetReply("partner/list_by_quest", "{\"status\":\"ok\",\"count\":3,\"partners\":[{\"id\":\"u4001\",\"name\":\"Dave\",\"image\":\"4\",\"level\":2,\"credit\":12,\"remaining_cheer_count\":30,\"opened_areas\":[99],\"is_available\":false}]}");
		var rows = s.mapListPartnerController.list;
		// Three rows: two from page 1 and one from page 2.
		Assert.True(Host.Run(() => rows.Count == 3));
		// Both requests use quest 5 and limit 999, with pages 1 then 2.
		Assert.Equal(new[] { "5 999 1", "5 999 2" }, AllSent("partner/list_by_quest").Select(h => h["quest"] + " " + h["limit"] + " " + h["page"]));
		Assert.Equal("HelpTicketPanel", s.headerPanels.CurrentPanelName);
		Assert.Equal("MapPartnerListPanel", s.panels.CurrentPanelName);
		// u2002 comes first because it is online, then u2001. The unavailable u4001 comes last
		// even though it is the newest.
		Assert.Equal(new[] { "Bobby 35", "Alice 80", "Dave 12" }, Enumerable.Range(0, 3).Select(i => Text(rows, i, "PartnerText") + " " + Text(rows, i, "TrustText")));
		// The online row's `Online` marker and the unavailable row's `NotSelectLabel` are checked
		// through the depth values the list gives them.
		Assert.Equal(-4.1f, Item(rows, 0).Find("Online").localPosition.z);
		Assert.Equal(-1f, Item(rows, 2).Find("NotSelectLabel").localPosition.z);

		// Rows 0 and 1 are ticked in turn. The frame lets the toggles settle before the send
		// button reads them.
		Item(rows, 0).Find("SelectButton").GetComponent<UIStateToggleBtn>().Tap();
		Item(rows, 1).Find("SelectButton").GetComponent<UIStateToggleBtn>().Tap();
		Engine.Frame();
		s.panels.GetComponentInChildren<MapPartnerListPanelController>().SendTicketButtonTap();
		// Waits until the header shows the new ticket count. One ticket covers both ticked
		// partners.
		Assert.True(Host.Run(() => s.helpTicketNoText.Text == "2"));
		// The offer names quest 5 and the partners in row order: u2002, then u2001.
		Assert.Equal("5 u2002,u2001", Sent("relay/offer")["quest"] + " " + string.Join(",", ((ArrayList)Sent("relay/offer")["partners"]).Cast<string>()));
		Assert.Equal(2, GameModels.user.HelpTickets());
		// After the send, the detail and navigation panels are closed and the map is told to go
		// back to shipping.
		Assert.Null(s.panels.CurrentPanelName);
		Assert.Null(s.naviPanels.CurrentPanelName);
		Assert.Equal("SHIPPING", probe.seen.Last());
	}
	[Fact]
	public void NoHelpTicketShowsW47AndNoPartnerShowsTheEmptyListObject()
	{
		var s = ShippingGUI();
		// With no tickets, the tap must raise a `PartnerError` alert and leave the detail panel
		// open.
		GameModels.user.HelpTickets(0);
		s.mapPartnerDetailController.HelpTicketButtonTap();
		Assert.Equal("PartnerError", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W47), AlertMessage());
		Assert.Equal("MapPartnerDetailPanel", s.panels.CurrentPanelName);
		AlertController.GetInstance().OkButtonTap();

		GameModels.user.HelpTickets(3);
		// An empty first page with count 0 needs no second request. The list shows its empty-list
		// object and has no rows.
		Host.Server.SetReply("partner/list_by_quest", "{\"status\":\"ok\",\"count\":0,\"partners\":[]}");
		s.mapPartnerDetailController.HelpTicketButtonTap();
		Assert.True(Host.Run(() => s.mapListPartnerController.emptyListObject.gameObject.active));
		Assert.Single(AllSent("partner/list_by_quest"));
		Assert.Equal(0, s.mapListPartnerController.list.Count);
		Assert.Equal("MapPartnerListPanel", s.panels.CurrentPanelName);
	}

	// The add-partner panel of CommonGUIScene, known to the persistent CommonGUIController as the inspector would set it.
	AddPartnerController AddPartnerGUI()
	{
		var t = Root("TestAddPartnerGUI").transform;
		var a = t.gameObject.AddComponent<AddPartnerController>();
		a.panels = Panels(t, "Panels", "ButtonsPanel", "NicknamePanel", "AnimePanel");
		a.naviPanels = Panels(t, "NaviPanels", "NaviNicknamePanel");
		a.addPartnerAlertController = Make<AddPartnerAlertController>(t, "Alert:AddPartnerAlertController");
		a.idInput = Make<UITextField>(t, "IdInput:UITextField");
		Fill(a.idInput.gameObject.AddComponent<TextFieldUtil>());
		Fill(a);
		t.gameObject.active = true;
		// The session's CommonGUIController, else one as CommonGUIScene holds it.
		common = typeof(CommonGUIController).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null) as CommonGUIController;
		if (!common) common = GameObject.Find("CommonGUIScene")?.GetComponent<CommonGUIController>();
		if (!common) {
			common = Root("CommonGUIScene").AddComponent<CommonGUIController>();
			common.gameObject.active = true;
		}
		// The previous add-partner controller is kept so `Dispose` can put it back. The test's
		// controller is then registered so the invite button opens it.
		addWas = common.addPartnerController;
		common.addPartnerController = a;
		Engine.Frame();
		return a;
	}


	AddPartnerController OpenNickname()
	{
		var a = AddPartnerGUI();
		// The invite button lives on the shipping screen, but it must open the panel of the
		// controller registered on `common` above.
		ShippingGUI().panels.GetComponentInChildren<MapPartnerListPanelController>().InviteFriendsButtonTap();
		Assert.True(a.addPartnerPanel.IsShowing);
		a.NicknameButtonTap();
		Assert.Equal("NicknamePanel", a.panels.CurrentPanelName);
		return a;
	}

	[Fact]
	public void NicknameFindsTheUserAndSendsThePartnerRequest()
	{
		var a = OpenNickname();
		a.idInput.Text = "carol01";
		// No reply is set here, so the server's default replies answer both requests. That default
		// is what returns u3001 for the login "carol01".
		a.OkButtonTap();
		Assert.True(Host.Run(() => a.panels.CurrentPanelName == "AnimePanel"));
		Assert.Equal("carol01", Sent("partner/find")["login"]);
		Assert.Equal("u3001", Sent("partner/offer")["user"]);
		Assert.True(a.addPartnerDoneAnime.isPlaying);
		// After the done animation, the panel goes back to the buttons and the name field is
		// cleared.
		Assert.True(Host.Run(() => a.panels.CurrentPanelName == "ButtonsPanel"));
		Assert.Equal("", a.idInput.Text);
		Assert.Null(Host.TopAlert());
	}

	[Fact]
	public void EmptyOwnOrBadNicknameAndRefusedFindOrOfferAreShown()
	{
		var a = OpenNickname();
		var error = a.idInput.GetComponent<TextFieldUtil>().errorText;
		foreach (var name in new[] { "", GameModels.user.Name() }) {
			a.idInput.Text = name;
			a.OkButtonTap();
		}
		Assert.False(error.gameObject.active);
		// "abc" is shorter than five characters, so the field shows the length error.
		a.idInput.Text = "abc";
		a.OkButtonTap();
		Assert.True(error.gameObject.active);
		Assert.Equal("Must be 5 to 12 charactors.", error.Text);
		Engine.Frame();
		Assert.DoesNotContain("partner/find", Host.Methods());

		// A find error becomes a `ServerError` alert carrying the server's message, and no offer
		// follows.
		Host.Server.SetReply("partner/find", "{\"status\":\"error\",\"error\":\"NotFound\",\"message\":\"No such user\"}");
		a.idInput.Text = "nobody1";
		a.OkButtonTap();
		Assert.True(Host.Run(() => Host.TopAlert() != null));
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		Assert.Equal("No such user", AlertMessage());
		AlertController.GetInstance().OkButtonTap();
		Assert.Null(Host.TopAlert());
		Assert.DoesNotContain("partner/offer", Host.Methods());

		Host.Server.ResetReplies();
		// The field still holds "nobody1". The find now succeeds with the default reply, and the
		// offer is refused instead. The panel stays on the nickname screen.
		Host.Server.SetReply("partner/offer", "{\"status\":\"error\",\"error\":\"AlreadyOffered\",\"message\":\"Already asked\"}");
		a.OkButtonTap();
		Assert.True(Host.Run(() => Host.TopAlert() != null));
		Assert.Equal("Already asked", AlertMessage());
		Assert.Equal("NicknamePanel", a.panels.CurrentPanelName);
	}

	[Fact]
	public void SocialInviteButtonsReachTheActivity()
	{
		var a = AddPartnerGUI();
		// The login flags and the per-user connect prefs are saved, then restored in `finally`.
		// Keys that did not exist before are deleted rather than set.
		bool facebookWas = Facebook.isLoggedIn, twitterWas = Twitter.isLoggedIn;
		string uid = GameModels.user.UserId();
		var keys = new[] { "ConnectFacebook" + uid, "ConnectOpenFeint" + uid };
		var kept = keys.Where(PlayerPrefs.HasKey).ToDictionary(k => k, PlayerPrefs.GetInt);
		// Only calls made after this mark are examined. The list is copied under its lock before
		// filtering.
		int mark = AndroidActivity.Calls.Count;
		Func<string, AndroidCall[]> calls = m => { lock (AndroidActivity.Calls) return AndroidActivity.Calls.Skip(mark).Where(c => c.Method == m).ToArray(); };
		try {
			// Both services start logged out, with the connect pref removed, so the first tap has
			// to start a login.
			Facebook.isLoggedIn = Twitter.isLoggedIn = false;
			PlayerPrefs.DeleteKey("ConnectFacebook" + uid);
			a.FacebookButtonTap();
			Assert.Equal(Facebook.APP_ID, calls("facebookLogin").Single().Args[0]);
			// This simulates the activity's login callback. After it, the friends web view opens
			// and the connect pref is set to 1.
			AndroidActivity.Reply("Facebook", "onLoginComplete", "3600|tok|en");
			Assert.True(Host.Run(() => calls("webViewOpenFacebookFriends").Length == 1));
			Assert.Equal(1, PlayerPrefs.GetInt("ConnectFacebook" + uid));
			Assert.Equal(Word(WordManager.W89), Facebook.SHARE_MESSAGE);

			a.TwitterButtonTap();
			Assert.Single(calls("twitterLogin"));
			a.OpenFeintButtonTap();
			Assert.Equal(1, PlayerPrefs.GetInt("ConnectOpenFeint" + uid));
			Assert.Single(calls("openFeintGetFriends"));
			int before = AndroidActivity.Calls.Count;
			a.GameCenterButtonTap();
			// The last social button makes no activity call at all.
			Assert.Equal(before, AndroidActivity.Calls.Count);
		} finally {
			Facebook.isLoggedIn = facebookWas; Twitter.isLoggedIn = twitterWas;
			foreach (var k in keys) if (kept.ContainsKey(k)) PlayerPrefs.SetInt(k, kept[k]); else PlayerPrefs.DeleteKey(k);
		}
	}
	// MapScene as the map scene holds it, its map made.
	MapController Map()
	{
		// The wait ends once the map reports `MapWipeReadyEvent`. The listener is removed
		// afterwards so later wipe events are not recorded.
		var ready = Root("WipeProbe").AddComponent<Probe>();
		ready.gameObject.active = true;
		EventDispatcher.addEventListener("MapWipeReadyEvent", ready, "On");
		var map = MapTests.MapScene();
		// The map scene's parent is registered so `Dispose` destroys the whole scene.
		roots.Add(map.transform.parent.gameObject);
		Assert.True(Host.Run(() => ready.seen.Count > 0));
		EventDispatcher.removeEventListener("MapWipeReadyEvent", ready, "On");
		return map;
	}

	// The news part of MapGUIScene, opened.
	NewsController OpenNews(int rows = 4)
	{
		var t = Root("TestNewsGUI").transform;
		var news = t.gameObject.AddComponent<NewsController>();
		news.okAllButton = Make<UIBtnChangePanel>(t, "OkAllButton:UIBtnChangePanel:Animation");
		var list = news.newsListController = NewsList(t);
		Fill(news);
		t.gameObject.active = true;
		Engine.Frame();
		news.NewsButtonTap();
		// The news is ready only when its panel shows, it has the expected number of rows (default
		// 4) and input is unlocked.
		Assert.True(Host.Run(() => news.newsPanel.IsShowing && list.ListCount() == rows && !UIManager.instance.InputLocked));
		return news;
	}

	static int NewsRow(NewsController news, Hashtable title)
	{
		var rows = news.newsListController.list;
		// `Single` throws unless exactly one row's title ends with the given word.
		return Enumerable.Range(0, rows.Count).Single(i => Text(rows, i, "TitleText").EndsWith(Word(title)));
	}


	// The results part of MapGUIScene and the router that hands it the map GUI events.
	MapResultsController ResultsGUI()
	{
		var t = Root("TestResultsGUI").transform;
		var r = t.gameObject.AddComponent<MapResultsController>();
		r.panels = Panels(t, "Panels", "MapResultPanel", "ClearPanel", "MapListPanel");
		var g = Make(r.panels.transform.Find("MapResultPanel"), "GameObject").transform;
		foreach (var part in new[] { "ResultPic:PackedSprite", "ResultStamp:PackedSprite", "TargetQuest", "QuestChara:PackedSprite", "ItemGet", "CoinIcon", "ExpIcon", "CoinText:SpriteText", "ExpText:SpriteText" }) Make(g, part);
		r.naviPanels = Panels(t, "NaviPanels", "NaviResultPanel", "NaviListPanel", "ButtonPanel");
		r.mapListResultsController = Fill(Make<MapListResultsController>(t, "ResultList:MapListResultsController"));
		r.targetQuestController = Fill(Make<TargetQuestController>(t, "TargetQuest:TargetQuestController"));
		var items = r.listItemGetController = Fill(Make<ListItemGetController>(t, "ItemGet:ListItemGetController"));
		items.listItem = Row(t, "ItemGetItem", "ItemImg:PackedSprite", "NameText:SpriteText");
		var clear = r.clearController = Make<ClearController>(t, "Clear:ClearController");
		clear.clear = Make(clear.transform, "Clear:UIInteractivePanel");
		clear.panels = Make<UIPanelManager>(clear.transform, "Panels:UIPanelManager");
		clear.levelUpPanel = Make<UIPanel>(clear.panels.transform, "LevelUpPanel:UIPanel");
		Make(clear.levelUpPanel.transform, "Anime");
		Fill(clear);
		r.mapResultsAlertController = Make<MapResultsAlertController>(t, "Alert:MapResultsAlertController");
		Fill(r);
		// A `MapGUIController` is added and given this results controller. Map GUI events such as
		// `MapResultsEvent` reach it through that link.
		t.gameObject.AddComponent<MapGUIController>().mapResultsController = r;
		t.gameObject.active = true;
		Engine.Frame();
		return r;
	}

	[Fact]
	public void AcceptedHelpRequestShowsExpAndCreditAndOpensTheLevelUp()
	{
		Host.Server.SetReply("relay/accept", "{\"status\":\"ok\",\"reward_exp\":10,\"exp\":310,\"reward_credit\":3,\"credit\":53,\"level\":6,\"next_level_exp\":500,\"max_gas\":55,\"gas\":55}");
		var results = ResultsGUI();
		var news = OpenNews();
		int row = NewsRow(news, WordManager.W76);
		Assert.Equal("Bobby", Text(news.newsListController.list, row, "NameText"));
		// The reward texts are looked up before the tap, so they can still be read after the news
		// closes.
		var points = new[] { "ExpText", "TrustText" }.Select(n => Item(news.newsListController.list, row).Find("GetPoint/" + n).GetComponent<SpriteText>()).ToArray();
		NewsItem(news, row).OkButtonTap();
		// The level-up closes the news and brings in the level-up screen.
		Assert.True(Host.Run(() => results.panels.CurrentPanelName == "ClearPanel"));
		Assert.Equal("ro1", Sent("relay/accept")["offer"]);
		// The texts come from `reward_exp` 10 and `reward_credit` 3. The user's totals come from
		// `exp`, `credit` and `level`.
		Assert.Equal("+10 +3", points[0].Text + " " + points[1].Text);
		Assert.Equal(new[] { 310, 53, 6 }, new[] { GameModels.user.Exp(), GameModels.user.Credit(), GameModels.user.Level() });
		Assert.False(news.newsPanel.IsShowing);
		Assert.Equal("ClearPanel", results.panels.CurrentPanelName);
		Assert.Equal("LevelUpPanel", results.clearController.panels.CurrentPanelName);
		Assert.Equal("5 6", results.clearController.beforeLevelText.Text + " " + results.clearController.afterLevelText.Text);
		// The shield tap closes the results. The map is then told to go back to results.
		results.ShieldButtonTap();
		Assert.Null(results.panels.CurrentPanelName);
		Assert.Equal("RESULTS", probe.seen.Last());
	}

	[Fact]
	public void ClaimingARelayShowsThePartnerResultAndDropsTheOffer()
	{
		// Quest 5 is completed with all cargo delivered. This is the reply `quest/get` gives once
		// the relay is finished.
		Host.Server.SetReply("quest/get", "{\"status\":\"ok\",\"quest\":{\"id\":5,\"is_completed\":true,\"to\":2,\"name\":\"Bouquets for Farmton\",\"type\":\"normal\",\"cargoes\":{\"181\":3},\"carried_cargoes\":{\"181\":3},\"reward_coin\":200,\"reward_exp\":50}}");
		var map = Map();
		// The map places claimable offer "r1" as a vehicle on spot 2.
		Assert.Contains(GameModels.user.ClaimableOffers()["r1"], map.areaData.spotsVehicles[2].Cast<object>());
		var results = ResultsGUI();
		var offer = GameModels.user.ClaimableOffers()["r1"];
		EventDispatcher.dispatchEvent("MapResultsEvent", new Hashtable { { "actionType", "CallFinishRelay" }, { "value", offer } });
		Assert.True(Host.Run(() => results.panels.CurrentPanelName == "MapResultPanel"));
		Assert.Equal("r1", Sent("relay/finish")["offer"]);
		// JSON numbers decode as doubles, so the quest id is compared as 5.0.
		Assert.Equal(5.0, Sent("quest/get")["quest"]);
		var g = results.panels.transform.Find("MapResultPanel/GameObject");
		Assert.Equal("Partner", g.Find("ResultPic").GetComponent<PackedSprite>().CurrentAnim);
		Assert.Equal("GoodJob", g.Find("ResultStamp").GetComponent<PackedSprite>().CurrentAnim);
		Assert.Equal("+120 +30", g.Find("CoinText").GetComponent<SpriteText>().Text + " " + g.Find("ExpText").GetComponent<SpriteText>().Text);
		var got = results.listItemGetController.list;
		Assert.Equal(new[] { GameModels.master.normal_decos[1].name, "Help Ticket" }, Enumerable.Range(0, got.Count).Select(i => Text(got, i, "NameText")));
		// Claiming removes "r1" from the user's offers and removes spot 2's vehicle entry.
		Assert.False(GameModels.user.ClaimableOffers().ContainsKey("r1"));
		Assert.False(map.areaData.spotsVehicles.ContainsKey(2));
		Assert.Equal(new[] { 1620, 4 }, new[] { GameModels.user.Coin(), GameModels.user.HelpTickets() });
		results.ShieldButtonTap();
		Assert.Null(results.panels.CurrentPanelName);
		Assert.Equal("RESULTS", probe.seen.Last());
	}

	[Fact]
	public void PartnerRequestInTheNewsIsAcceptedOrRejected()
	{
		var kept = new List<UpdateModel.BaseUpdate>(GameModels.user.Notifications());
		// A partner offer "po3" from u4001 is put first in the list and saved. The news then loads
		// five rows instead of four.
		kept.Insert(0, UpdateModel.Create(new Hashtable { { "type", "partner_offer" }, { "offer_id", "po3" }, { "user", new Hashtable { { "id", "u4001" }, { "name", "Dave" }, { "image", "4" } } }, { "time", 1700000400.0 } }));
		GameModels.user.Notifications(kept);
		UpdateModel.SaveNotifications(kept);
		var news = OpenNews(5);
		var rows = news.newsListController.list;
		int dave = Enumerable.Range(0, rows.Count).Single(i => Text(rows, i, "NameText") == "Dave"), carol = Enumerable.Range(0, rows.Count).Single(i => Text(rows, i, "NameText") == "Carol");
		Assert.EndsWith(Word(WordManager.W80), Text(rows, carol, "TitleText"));

		// Accepting "po2" (the other user's offer) relabels that row and adds one partner.
		NewsItem(news, carol).AcceptButtonTap();
		Assert.True(Host.Run(() => Label(news, carol) == "Label 0"));
		Assert.Equal("po2", Sent("partner/accept")["offer"]);
		Assert.Equal(partners + 1, GameModels.user.Partners());

		// Rejecting asks for confirmation first. After "yes", the row is relabelled and the
		// partner count stays the same.
		NewsItem(news, dave).RejectButtonTap();
		Assert.Equal("Caution", Host.TopAlert()["type"]);
		Assert.Equal(Word(WordManager.W39), AlertMessage());
		AlertController.GetInstance().YesButtonTap();
		Assert.True(Host.Run(() => Label(news, dave) == "Label 1"));
		Assert.Equal("po3", Sent("partner/reject")["offer"]);
		Assert.Equal(partners + 1, GameModels.user.Partners());
		// No saved notification of type `partner_offer` is left.
		Assert.DoesNotContain("partner_offer", UpdateModel.LoadNotifications().Cast<Hashtable>().Select(h => (string)h["type"]));
	}
	[Fact]
	public void AcceptedHelpPushPutsTheClaimableOfferOnItsCity()
	{
		var map = Map();
		Host.Server.SetReply("relay/claimable", "{\"status\":\"ok\",\"offers\":[{\"id\":\"r1\",\"quest\":{\"id\":5,\"to\":2},\"cargoes\":{\"181\":1}},{\"id\":\"r2\",\"quest\":{\"id\":2,\"to\":3},\"cargoes\":{\"1\":2}}]}");
		Assert.False(map.areaData.spotsVehicles.ContainsKey(3));
		// Requests are cleared so the first two recorded methods are the ones the push causes:
		// `relay/claimable`, then `quest/active`.
		Host.Server.ClearRequests();
		Host.Server.Push("{\"type\":\"relay_accepted\",\"offer_id\":\"r2\",\"quest_id\":2,\"cargoes\":{\"1\":2},\"user\":{\"id\":\"u2002\",\"name\":\"Bobby\",\"image\":\"2\"}}");
		Assert.True(Host.Run(() => map.areaData.spotsVehicles.ContainsKey(3)));
		Assert.Equal(new[] { "relay/claimable", "quest/active" }, Host.Methods().Take(2));
		var offer = (RelayModel.Claimable)map.areaData.spotsVehicles[3].Cast<object>().Single();
		Assert.Equal("r2 2", offer.id + " " + offer.quest.id);
		// The vehicle on spot 3 is the same object held in the user's claimable offers.
		Assert.Same(offer, GameModels.user.ClaimableOffers()["r2"]);
		Assert.NotNull(map.areaData.GetSpotObj(3).transform.Find(MapObjIconFactory.ICON_NAME));
		Assert.Equal(UpdateModel.Type.RELAY_ACCEPTED, GameModels.user.Notifications()[0].type);
	}
	[Fact]
	public void PartnerAcceptedPushRaisesThePartnersAndMarksTheWalkingUser()
	{
		// The teaser list is due again, so the map asks for the users walking on it.
		MapGlobalController.CurrentTime = Time.time - MapGlobalController.UPDATE_TEASER_TIME;
		var map = Map();
		// Waits until the teaser refresh has loaded u3001 as a walking user on the map.
		Assert.True(Host.Run(() => GameModels.area_data.users != null && GameModels.area_data.users.ContainsKey("u3001")));
		var carol = GameModels.area_data.users["u3001"].GetComponent<MapUserComponent>();
		Assert.False(carol.is_partner);
		Host.Server.Push("{\"type\":\"partner_accepted\",\"offer_id\":\"pa7\",\"user\":{\"id\":\"u3001\",\"name\":\"Carol\",\"image\":\"3\"}}");
		Assert.True(Host.Run(() => GameModels.user.Partners() == partners + 1));
		// The push marks both the map component and its user as a partner.
		Assert.True(carol.is_partner && carol.user.is_partner);
		var note = GameModels.user.Notifications()[0];
		Assert.Equal(UpdateModel.Type.PARTNER_ACCEPTED, note.type);
		Assert.Equal("Carol", ((UpdateModel.PartnerAccepted)note).user.name);
	}

	/// <summary>
	/// Set by the `OfficeScene` builder below, and used by `LeaveOffice` and the office tests.
	/// </summary>
	OfficeController office;

	// The map → the office, its scene as the host builds it.
	void ToOffice()
	{
		// The host runs this builder when the office scene is loaded. It is removed again in
		// `LeaveOffice`.
		Engine.SceneBuilders["OfficeScene"] = () => {
			var t = Root("OfficeScene").transform;
			office = t.gameObject.AddComponent<OfficeController>();
			office.partnerPanels = Panels(t, "PartnerPanels", "PartnerPanel");
			var list = office.partnerListController = Fill(Make<PartnerListController>(t, "PartnerList:PartnerListController"));
			list.listItem = Row(t, "PartnerRow");
			// Each card is made under the row, then its parts under the card. For
			// "/NameText:SpriteText", the name "PartnerCard0/NameText:SpriteText" has
			// "PartnerCard0/" cut off, leaving "NameText:SpriteText".
			foreach (var card in new[] { "PartnerCard0", "PartnerCard1" })
				foreach (var part in new[] { "", "/PartnerItemController:PartnerItemController", "/ImageBox", "/NameText:SpriteText", "/LevelText:SpriteText", "/TrustText:SpriteText", "/Online" })
					Make(part == "" ? list.listItem.transform : list.listItem.transform.Find(card), (card + part).Substring(part == "" ? 0 : card.Length + 1));
			Fill(office);
			t.gameObject.active = true;
		};
		int n = Engine.LoadedScenes.Count;
		SceneController.MapToOffice();
		// The office is ready when its scene has loaded after the mark and the list shows one row,
		// which holds both partners as two cards.
		Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(n).Contains("OfficeScene") && office != null && office.partnerListController.list.Count == 1));
	}

	// Back to the player's own map, as the office's exit does.
	void LeaveOffice()
	{
		int n = Engine.LoadedScenes.Count;
		// From a partner's map, the route goes to the office first. The recursive call below then
		// leaves the office for the player's own map.
		if (SceneController.currentScene != "Office") SceneController.PartnerMapToOffice();
		else office.ExitButtonTap();
		// Waits for the player's map, or for the office if only the first hop has run.
		Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(n).Contains("MapScene") || SceneController.currentScene == "Office" && Engine.LoadedScenes.Skip(n).Contains("OfficeScene")));
		if (SceneController.currentScene == "Office") LeaveOffice();
		// The map reports it is ready, as MapController would, and the wipe comes off.
		EventDispatcher.dispatchEvent<bool>("MapWipeReadyEvent", true);
		Assert.True(Host.Run(() => !WipeController.GetWipeingFlag()));
		Engine.SceneBuilders.Remove("OfficeScene");
	}

	/// <summary>
	/// Joins card `i`'s name, level and trust texts, for example "Bobby 4 35".
	/// </summary>
	static string Card(Transform row, int i) { return string.Join(" ", new[] { "NameText", "LevelText", "TrustText" }.Select(n => row.Find("PartnerCard" + i + "/" + n).GetComponent<SpriteText>().Text)); }

	[Fact]
	public void OfficeListsThePartnersTwoACardRowOnlineFirst()
	{
		MapGlobalController.Teasers = new List<UserModel.User> { new UserModel.User(new Hashtable { { "id", "u2002" }, { "name", "Bobby" } }) };
		try {
			ToOffice();
			var row = Item(office.partnerListController.list, 0);
			Assert.Equal("Bobby 4 35", Card(row, 0));
			Assert.Equal("Alice 6 80", Card(row, 1));
			Assert.Equal(-4.1f, row.Find("PartnerCard0/Online").localPosition.z);
			// Only the first card, the online u2002, gets the -4.1 marker depth.
			Assert.Equal(1f, row.Find("PartnerCard1/Online").localPosition.z);
			Assert.Equal("2", office.countText.Text);
			Assert.False(office.partnerNothing.gameObject.active);
			// The list request asks for count 999, which decodes as a double.
			Assert.Equal(999.0, Sent("partner/list")["count"]);
		} finally { LeaveOffice(); }
	}

	[Fact]
	public void PartnerCardOpensThatPartnersMap()
	{
		// The online users the map has loaded (none here).
		MapGlobalController.Teasers = new List<UserModel.User>();
		try {
			ToOffice();
			var card = Item(office.partnerListController.list, 0).Find("PartnerCard0/PartnerItemController").GetComponent<PartnerItemController>();
			// A partner the server cannot give: the office stays, with nothing thrown.
			int lines = Engine.LogLines.Count;
			// The `partner/get` error must leave the scene on the office and log no exception.
			Host.Server.SetReply("partner/get", "{\"status\":\"error\",\"message\":\"no such user\"}");
			card.SelectButtonTap();
			Assert.True(Host.Settle());
			Assert.Equal("Office", SceneController.currentScene);
			Assert.DoesNotContain(Engine.LogLines.Skip(lines), l => l.Contains("Exception"));
			Host.Server.ResetReplies();
			int n = Engine.LoadedScenes.Count;
			// This time the card tap moves to the partner's map, which loads `MapGUIScene` and
			// `MapScene`. The user's data and the shipping list are both fetched for u2001.
			ToMap(MapTests.BuildMapScene, null, card.SelectButtonTap);
			Assert.True(Host.Run(() => Engine.LoadedScenes.Count == n + 2));
			Assert.Equal(new[] { "MapGUIScene", "MapScene" }, Engine.LoadedScenes.Skip(n));
			Assert.Equal("u2001", Sent("partner/get")["partner"]);
			Assert.Equal("u2001", Sent("shipping/list")["partner"]);
			Assert.Equal("Alice", GameModels.partner_user.Name());
			Assert.Equal("Map", SceneController.currentScene);
		} finally { LeaveOffice(); }
	}
}
