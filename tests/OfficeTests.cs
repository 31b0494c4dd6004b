// Jobs PRF-1 … PRF-7, ACH-1 … ACH-3, TUT-1 … TUT-3: the office hub, its screens and the tutorial.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Integration tests that drive the office hub, the screens it opens and the tutorial through
/// SceneController, on a host that boots the game, answers server methods with set replies and
/// pushes updates. Each office test calls ToOffice, which registers a builder that puts together
/// the office scene's objects and stores the new controller in the static `office` field. A screen
/// test then registers its own builder through Screen, moves there, makes assertions, and calls
/// ToMap in `finally`; ToMap returns to the map, drops the registered builders and clears the
/// server replies. Tutorial tests build a TutorialController directly and use Tidy to undo the
/// per-user PlayerPrefs keys and the static `quest1Clear` flag.
/// </summary>
public class OfficeTests
{
	/// <summary>
	/// The controller of the most recently built office scene; every office build reassigns it, so
	/// a reference taken earlier points at a destroyed object once the office is left.
	/// </summary>
	static OfficeController office;

	/// <summary>
	/// With `prefab` set, the object comes from Resources.CreatePrefab instead of a new GameObject;
	/// the parent is set only when one is given, so prefabs built with a null parent stay at the
	/// root.
	/// </summary>
	static GameObject Go(string name, Transform parent = null, bool prefab = false)
	{
		var go = prefab ? Resources.CreatePrefab(name) : new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go;
	}
	static T Add<T>(string name, Transform parent) where T : Component { return Go(name, parent).AddComponent<T>(); }
	/// <summary>
	/// Makes one UIPanel child per name under a new manager; with no names the manager has no
	/// panels, which is how the map controllers get theirs.
	/// </summary>
	static UIPanelManager Panels(Transform parent, params string[] names)
	{
		var m = Add<UIPanelManager>("Panels", parent);
		foreach (var n in names) Add<UIPanel>(n, m.transform);
		return m;
	}
	static bool Wiping() { return WipeController.GetWipeingFlag(); }

	// A move through SceneController and the wipe, until the scene is requested and the wipe is off (the map's stays on until it reports ready).
	static void Move(Action move, string scene)
	{
		// The scene count is taken before the move, so that only loads the move causes are
		// checked.
		int n = Engine.LoadedScenes.Count;
		move();
		// Skip(n) keeps an earlier load of the same scene from satisfying the check. For every
		// scene except MapScene, the wipe must also be off before the move counts as done.
		Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(n).Contains(scene) && (scene == "MapScene" || !Wiping())));
	}

	// The map → the office (its scene as the host builds it, with an empty partner list).
	static void ToOffice()
	{
		// The office's partner list request gets an empty list, so the count label reads "0" and
		// the empty-list marker shows.
		Host.Boot();
		Host.Server.SetReply("partner/list", "{\"status\":\"ok\",\"count\":0,\"partners\":[]}");
		// The builder runs when the office scene is requested, each time it is requested, so every
		// return to the office yields a fresh controller in `office`.
		Engine.SceneBuilders["OfficeScene"] = () => {
			var root = Go("OfficeScene").transform;
			office = root.gameObject.AddComponent<OfficeController>();
			office.shield = Go("Shield", root).transform;
			office.partnerPanels = Panels(root, "PartnerPanel");
			office.partner = Add<UIInteractivePanel>("More", root);
			office.partnerListController = Add<PartnerListController>("PartnerList", root);
			office.partnerListController.list = Add<UIScrollList>("List", root);
			office.moreCloseButton = Add<UIStateToggleBtn>("MoreClose", root);
			office.partnerNothing = Go("PartnerNothing", root).transform;
			office.officeBack = Go("OfficeBack", root).transform;
			office.countText = Add<SpriteText>("Count", root);
		};
		Move(SceneController.MapToOffice, "OfficeScene");
		// Waits until the partner count has been written, so each test starts with the office's
		// first load finished.
		Assert.True(Host.Run(() => office.countText.Text == "0"));
	}

	// Back to the map from wherever the test is, and the host's part undone.
	static void ToMap()
	{
		// Any alert a test left open is closed before navigating.
		AlertController.GetInstance().CloseAllAlert();
		if (SceneController.currentScene != "Map") {
			// A test may end on any other screen; SettingToOffice is taken as the way back to the
			// office from each of them before the office's own exit is tapped.
			if (SceneController.currentScene != "Office") Move(SceneController.SettingToOffice, "OfficeScene");
			Move(office.ExitButtonTap, "MapScene");
		}
		Assert.Equal("Map", SceneController.currentScene);
		// Builders are removed so that a later test's request for one of these scenes never runs
		// an earlier test's lambda and its captured variables.
		foreach (var s in new[] { "OfficeScene", "AchievementScene", "StatusScene", "SettingScene", "HelpScene" }) Engine.SceneBuilders.Remove(s);
		Host.Server.ResetReplies();
	}

	/// <summary>
	/// Returns the JSON bodies sent for one server method in the order they were sent, so Last() is
	/// the most recent.
	/// </summary>
	static string[] Sent(string method) { return Host.Server.Requests.Where(r => r.method == method).Select(r => r.json).ToArray(); }

	[Fact]
	public void OfficeButtonsLeadToTheirScreensAndBack()
	{
		try {
			ToOffice();
			// With zero partners the empty-list marker is active and the shield is hidden.
			Assert.True(office.partnerNothing.gameObject.active);
			Assert.False(office.shield.gameObject.active);
			Assert.Equal("PartnerPanel", office.partnerPanels.CurrentPanelName);
			// Each row gives the office tap, the scene it loads, the name
			// SceneController.currentScene must then report, and the transition back to the
			// office.
			var moves = new (Action<OfficeController> tap, string scene, string current, Action back)[] {
				(o => o.GarageButtonTap(), "GarageScene", "Garage", SceneController.GarageToOffice),
				(o => o.CargoesButtonTap(), "CargoesScene", "Cargoes", SceneController.CargoesToOffice),
				(o => o.AchievementButtonTap(), "AchievementScene", "Achievement", SceneController.AchievementToOffice),
				(o => o.GiftButtonTap(), "GiftScene", "Gift", SceneController.GiftToOffice),
				(o => o.StatusButtonTap(), "StatusScene", "Status", SceneController.StatusToOffice),
				(o => o.SettingButtonTap(), "SettingScene", "Setting", SceneController.SettingToOffice),
				(o => o.HelpButtonTap(), "HelpScene", "Help", SceneController.HelpToOffice),
			};
			foreach (var m in moves) {
				// The current office is kept so the test can check that leaving destroys it and
				// that returning builds a different one.
				var left = office;
				Move(() => m.tap(office), m.scene);
				Assert.Equal(m.current, SceneController.currentScene);
				// Unity's overloaded == reports a destroyed object as null, so this checks that
				// the office was torn down by the move.
				Assert.True(left == null);
				Move(m.back, "OfficeScene");
				Assert.Equal("Office", SceneController.currentScene);
				Assert.NotSame(left, office);
			}
			// The partner map loads MapScene, so Move does not wait for the wipe to end on this
			// step.
			Move(SceneController.OfficeToPartnerMap, "MapScene");
			Move(SceneController.PartnerMapToOffice, "OfficeScene");
			Move(office.ExitButtonTap, "MapScene");
			Assert.Equal("Map", SceneController.currentScene);
		} finally { ToMap(); }
	}

	// A screen the office leads to, built by the host when its scene is requested.
	static T Screen<T>(string scene, Action<OfficeController> tap, Action<T> build) where T : Component
	{
		// The builder assigns `screen` only when the move requests the scene, so the value is read
		// after Move returns.
		T screen = null;
		Engine.SceneBuilders[scene] = () => { screen = Go(scene).AddComponent<T>(); build(screen); };
		Move(() => tap(office), scene);
		return screen;
	}

	/// <summary>
	/// The button calls `method` by name on `script`; with the defaults it has no target.
	/// </summary>
	static UIButton Button(Transform parent, string name, MonoBehaviour script = null, string method = "")
	{
		var b = Add<UIButton>(name, parent);
		b.scriptWithMethodToInvoke = script;
		b.methodToInvoke = method;
		return b;
	}

	[Fact]
	public void AchievementBoardShowsEarnedTitlesAndOpensTheirWindow()
	{
		try {
			ToOffice();
			Host.Server.ClearRequests();
			var board = Screen<AchievementController>("AchievementScene", o => o.AchievementButtonTap(), c => {
				var root = c.transform;
				c.naviPanels = Panels(root, "NaviAchievementPanel");
				c.panels = Panels(root, "AchievementPanel");
				c.shield = Go("Shield", root);
				var list = c.achievementListController = Add<AchievementListController>("List", root);
				list.list = Add<UIScrollList>("Scroll", root);
				// The window and the page are built as prefabs with no parent, because the list
				// and the page create copies of them.
				var window = Go("Window", null, true);
				window.AddComponent<UIInteractivePanel>();
				var w = window.AddComponent<AchievementWindow>();
				w.nameLabel = Add<SpriteText>("Name", window.transform);
				w.descriptionLabel = Add<SpriteText>("Description", window.transform);
				var page = Go("Page", null, true).AddComponent<AchievementItemContainer>();
				page.window = w;
				// Nine buttons, named B0 to B8, each wired to the matching OnButtonClick0 to
				// OnButtonClick8 handler on the page.
				page.buttons = Enumerable.Range(0, 9).Select(i => Button(page.transform, "B" + i, page, "OnButtonClick" + i)).ToArray();
				// The same page is used for the list's top, middle and bottom items.
				list.listItemTop = list.listItemContainer = list.listItemBtm = page;
			});
			Assert.True(Host.Run(() => board.achievementListController.list.Count > 0));
			// Four titles fit on one page: no second page repeats them.
			Assert.Equal(1, board.achievementListController.list.Count);
			// The board's data comes from the last server method called, user/title.
			Assert.Equal("user/title", Host.Methods().Last());
			Assert.Equal("AchievementPanel", board.panels.CurrentPanelName);
			// The first list item is the page copy that holds the titles.
			var top = (AchievementItemContainer)board.achievementListController.list.GetItem(0);
			// Earned titles 1 and 2 show their icons; title 3 is not earned.
			Assert.StartsWith("1", top.buttons[0].transform.Cast<Transform>().Single().name);
			Assert.StartsWith("2", top.buttons[1].transform.Cast<Transform>().Single().name);
			Assert.Equal(0, top.buttons[2].transform.childCount);
			// Button 2 holds no earned title; two frames are run to give a window the chance to
			// open, and none does.
			top.buttons[2].Tap();
			Engine.RunFrames(2);
			Assert.False(AchievementWindow.IsShield);
			top.buttons[0].Tap();
			Assert.True(Host.Run(() => AchievementWindow.IsShield));
			var window = GameObject.Find("Window(Clone)").GetComponent<AchievementWindow>();
			Assert.Equal("First Delivery", window.nameLabel.Text);
			Assert.Equal("Finish your first quest.", window.descriptionLabel.Text);
			Assert.True(board.shield.activeSelf);
			window.CloseButtonTap();
			// Closing destroys the window and hides the board's shield again.
			Assert.True(Host.Run(() => window == null && !board.shield.activeSelf));
			Move(board.BackToOfficeButtonTap, "OfficeScene");
		} finally { ToMap(); }
	}

	[Fact]
	public void TitlePushReportsTheAchievementToOpenFeint()
	{
		Host.Boot();
		// A listener is created only if none exists; `listener` is null otherwise, so `finally`
		// destroys only an object this test made.
		var listener = ServerUpdateListener.getInstance() == null ? new GameObject("ServerUpdateListener").AddComponent<ServerUpdateListener>() : null;
		try {
			// Calls are counted before the push, so that only calls made after it are waited for.
			int before = AndroidActivity.CallsNamed("openFeintReportAchievement").Length;
			Host.Server.Push("{\"type\":\"title\",\"title\":2}");
			Assert.True(Host.Run(() => AndroidActivity.CallsNamed("openFeintReportAchievement").Length > before));
			// The last report call's arguments, an id string and the float 100, are compared as
			// they were recorded.
			Assert.Equal(new object[] { "1232562", 100f }, AndroidActivity.CallsNamed("openFeintReportAchievement").Last().Args);
			// The SDK was given its keys, even with no other OpenFeint call before.
			Assert.NotEmpty(AndroidActivity.CallsNamed("openFeintInit"));
			Assert.Contains(UIUpdateManager.InfoLog.Get(), u => u is UpdateModel.Title t && t.title == 2);
		} finally {
			// The Title updates this push added to the shared info log are removed so later tests
			// don't find them.
			UIUpdateManager.InfoLog.Get().RemoveAll(u => u is UpdateModel.Title);
			if (listener != null) Host.Destroy(listener.gameObject);
		}
	}

	static StatusController Status()
	{
		return Screen<StatusController>("StatusScene", o => o.StatusButtonTap(), c => {
			var root = c.transform;
			c.naviPanels = Panels(root, "NaviStatusPanel");
			c.panels = Panels(root, "StatusPanel");
			var v = c.statusPanelViewController = Add<StatusPanelViewController>("View", root);
			// The icon factory sits on the view's own object.
			v.gameObject.AddComponent<ProfileIconFactory>();
			// Reflection gives each public SpriteText field of the view a new label named after
			// the field, so a label field added later is filled without an edit here.
			foreach (var f in typeof(StatusPanelViewController).GetFields().Where(f => f.FieldType == typeof(SpriteText)))
				f.SetValue(v, Add<SpriteText>(f.Name, root));
			v.expBar = Add<PackedSprite>("ExpBar", root);
			v.iconArea = Go("IconArea", root).transform;
			v.firstAnim = Add<Animation>("FirstAnim", root);
			v.shield = Go("Shield", root);
			var w = Go("ProfileWindow", null, true);
			w.AddComponent<UIInteractivePanel>();
			var p = v.profileIconWindowFrefab = w.AddComponent<ChangeProfileController>();
			p.buttons = Enumerable.Range(0, 6).Select(i => Button(w.transform, "Icon" + i)).ToArray();
			// Buttons sit 40 units apart on x, so the check mark's position tells which was
			// chosen: button 3 sits at (120, 0, 0).
			for (int i = 0; i < 6; i++) p.buttons[i].transform.localPosition = new Vector3(i * 40, 0, 0);
			p.iconTwitter = Button(w.transform, "IconTwitter");
			p.iconFacebook = Button(w.transform, "IconFacebook");
			Go("image", p.iconTwitter.transform);
			Go("image", p.iconFacebook.transform);
			p.checkMark = Go("Check", w.transform).transform;
		});
	}

	[Fact]
	public void StatusScreenShowsTheCompanyAndPlaysTheIntroOnce()
	{
		try {
			ToOffice();
			// Without the key the visit counts as the first, so the intro animation plays once.
			PlayerPrefs.DeleteKey("IS_FIRST_PROFILE");
			var status = Status();
			var v = status.statusPanelViewController;
			Assert.True(Host.Run(() => status.panels.CurrentPanelName == "StatusPanel"));
			Assert.Contains("user/title_status", Host.Methods());
			// Quests cleared, branches, special decorations and cities, in that order, as the
			// booted user's data gives them.
			Assert.Equal(new[] { "12", "2", "1", "5" }, new[] { v.clearedQuestLabel, v.blanchesLabel, v.spDecoLabel, v.citiesLabel }.Select(t => t.Text));
			var user = GameModels.user;
			Assert.Equal("player1", v.nameLabel.Text);
			Assert.Equal("5", v.levelLabel.Text);
			Assert.Equal(FormatterUtil.comma(user.Credit()), v.creditLabel.Text);
			// The label shows experience gained in the current level over the span of the level:
			// Exp minus CurrLevelExp, then NextLevelExp minus CurrLevelExp, each through
			// FormatterUtil.comma.
			Assert.Equal(FormatterUtil.comma(user.Exp() - user.CurrLevelExp()) + " / " + FormatterUtil.comma(user.NextLevelExp() - user.CurrLevelExp()), v.expLabel.Text);
			Assert.NotNull(v.iconArea.Find("icon1"));
			// `played` records each animation play; one entry means the intro ran once.
			Assert.Single(v.firstAnim.played);
			// The second visit: no intro.
			Move(status.BackToOfficeButtonTap, "OfficeScene");
			status = Status();
			Assert.True(Host.Run(() => status.panels.CurrentPanelName == "StatusPanel"));
			Assert.Empty(status.statusPanelViewController.firstAnim.played);
			Move(status.BackToOfficeButtonTap, "OfficeScene");
		} finally { PlayerPrefs.DeleteKey("IS_FIRST_PROFILE"); ToMap(); }
	}

	[Fact]
	public void ChoosingAProfileIconMovesTheCheckMarkAndRefreshesTheIcon()
	{
		try {
			ToOffice();
			var status = Status();
			var v = status.statusPanelViewController;
			Assert.True(Host.Run(() => status.panels.CurrentPanelName == "StatusPanel"));
			// Opening the profile image puts the window under the view, where
			// GetComponentInChildren finds it.
			v.OnClickProfileImage();
			var window = v.GetComponentInChildren<ChangeProfileController>();
			Assert.True(Host.Run(() => window.GetComponent<UIInteractivePanel>().IsShowing));
			Assert.True(v.shield.activeSelf);
			// The check mark starts on button 1, matching the user's image "1", which `finally`
			// restores.
			Assert.Equal(window.buttons[1].transform.localPosition, window.checkMark.localPosition);
			window.buttons[3].Tap();
			Assert.True(Host.Run(() => window.checkMark.localPosition == window.buttons[3].transform.localPosition));
			// The chosen index goes to the server as a string.
			Assert.Equal("{\"image\":\"3\"}", Sent("user/set_image").Last());
			window.CloseButtonTap();
			// Closing destroys the window, and the icon area then holds the icon for the new
			// image, icon3.
			Assert.True(Host.Run(() => window == null && v.iconArea.Find("icon3") != null));
			Assert.False(v.shield.activeSelf);
			Move(status.BackToOfficeButtonTap, "OfficeScene");
		} finally { GameModels.user.Image("1"); ToMap(); }
	}

	static SettingController Setting()
	{
		var setting = Screen<SettingController>("SettingScene", o => o.SettingButtonTap(), c => {
			var root = c.transform;
			c.panels = Panels(root, "SettingPanel", "EmailPanel");
			c.naviPanels = Panels(root, "NaviSettingPanel", "NaviEmailPanel");
			c.settingAlertController = Add<SettingAlertController>("Alert", root);
			c.twitterButton = Add<UIStateToggleBtn>("TwitterToggle", root);
			c.facebookButton = Add<UIStateToggleBtn>("FacebookToggle", root);
			c.openfeintButton = Button(root, "OpenFeint", c, "OpenFeintButtonTap");
			c.leaderBoardButton = Button(root, "LeaderBoard", c, "LeaderBoardButtonTap");
			c.changeEmailAddressButton = Button(root, "ChangeEmail", c, "ChangeEmailAddressButtonTap");
			c.serviceBack = Add<PackedSprite>("ServiceBack", root);
			c.serviceBackAndroid = Add<PackedSprite>("ServiceBackAndroid", root);
			c.email = Add<UITextField>("Email", root);
			var tfu = c.email.gameObject.AddComponent<TextFieldUtil>();
			tfu.defaultText = Add<SpriteText>("Default", root);
			tfu.errorText = Add<SpriteText>("Error", root);
			c.emailBeforeGroup = Go("Before", root).transform;
			c.emailCompleteGroup = Go("Complete", root).transform;
			c.completeText = Add<SpriteText>("CompleteText", root);
		});
		// Every setting test starts only after the setting panel is current.
		Assert.True(Host.Run(() => setting.panels.CurrentPanelName == "SettingPanel"));
		return setting;
	}

	[Fact]
	public void ChangingTheEmailSendsItAndShowsTheConfirmation()
	{
		try {
			ToOffice();
			var setting = Setting();
			setting.changeEmailAddressButton.Tap();
			Assert.True(Host.Run(() => setting.panels.CurrentPanelName == "EmailPanel"));
			// A well-formed address; OK should send it and show the confirmation.
			setting.email.Text = "new.mail@example.com";
			setting.OkButtonTap();
			// Waits until the confirmation text has been filled in.
			Assert.True(Host.Run(() => setting.completeText.Text != ""));
			// W67 is indexed by the user's language, so the text matches whichever language the
			// user has.
			Assert.Equal(WordManager.W67[GameModels.user.Language()], setting.completeText.Text);
			Assert.Equal("{\"email\":\"new.mail@example.com\"}", Sent("user/change_email").Last());
			// The completion group is expected at z 0 once the confirmation shows.
			Assert.Equal(0, setting.emailCompleteGroup.localPosition.z);
		} finally { ToMap(); }
	}

	[Fact]
	public void BadEmailShowsTheMessageAndSendsNothing()
	{
		try {
			ToOffice();
			var setting = Setting();
			setting.ChangeEmailAddressButtonTap();
			// Requests are cleared after the email panel opens, so only what OK sends is checked.
			Host.Server.ClearRequests();
			setting.email.Text = "not-an-address";
			setting.OkButtonTap();
			// Three frames give any request time to go out before the check that none did.
			Engine.RunFrames(3);
			Assert.Equal("Invalid email address", setting.email.GetComponent<TextFieldUtil>().errorText.Text);
			Assert.Empty(Sent("user/change_email"));
		} finally { ToMap(); }
	}

	[Fact]
	public void SocialButtonsLinkAndUnlinkThroughTheBridges()
	{
		// The link flags in PlayerPrefs are the platform prefix plus the user suffix u1001;
		// `finally` deletes both.
		string fb = SettingController.FACEBOOK + "u1001", tw = SettingController.TWITTER + "u1001";
		try {
			ToOffice();
			var setting = Setting();
			// Facebook: the activity's login, the server's, then the profile image becomes the icon.
			int logins = AndroidActivity.CallsNamed("facebookLogin").Length;
			setting.FacebookButtonTap();
			Assert.Equal(logins + 1, AndroidActivity.CallsNamed("facebookLogin").Length);
			// The activity's reply is "expires|token": "3600|fb-token" is sent to facebook/login
			// as expires "3600" and access_token "fb-token".
			AndroidActivity.Reply("Facebook", "onLoginComplete", "3600|fb-token");
			Assert.True(Host.Run(() => GameModels.user.Image() == "https://localhost/images/facebook-profile.png"));
			Assert.Equal("{\"image\":\"https://localhost/images/facebook-profile.png\"}", Sent("user/set_image").Last());
			var login = System.Text.Json.JsonDocument.Parse(Sent("facebook/login").Last()).RootElement;
			Assert.Equal(("3600", "fb-token"), (login.GetProperty("expires").GetString(), login.GetProperty("access_token").GetString()));
			Assert.Equal("On", setting.facebookButton.StateName);
			// The flag is 1 while linked and 0 after logout.
			Assert.Equal(1, PlayerPrefs.GetInt(fb));
			// Unlinking asks first; Yes logs out.
			int logouts = AndroidActivity.CallsNamed("facebookLogout").Length;
			setting.FacebookButtonTap();
			// A second tap on a linked account opens a confirmation whose message is W49 in the
			// user's language.
			Assert.Equal(WordManager.W49[GameModels.user.Language()], ((Hashtable)Host.TopAlert()["data"])["message"]);
			AlertController.GetInstance().YesButtonTap();
			Assert.True(Host.Run(() => setting.facebookButton.StateName == "Off"));
			Assert.Equal(logouts + 1, AndroidActivity.CallsNamed("facebookLogout").Length);
			Assert.Equal(0, PlayerPrefs.GetInt(fb));
			// Twitter: linked the same way; No keeps it.
			setting.TwitterButtonTap();
			AndroidActivity.Reply("Twitter", "onLoginComplete", "tw-token|tw-secret");
			Assert.True(Host.Run(() => GameModels.user.Image() == "https://localhost/images/twitter-profile.png"));
			Assert.Equal("On", setting.twitterButton.StateName);
			setting.TwitterButtonTap();
			Assert.NotNull(Host.TopAlert());
			AlertController.GetInstance().NoButtonTap();
			// No closes the alert and leaves the account linked.
			Assert.True(Host.Run(() => Host.TopAlert() == null));
			Assert.Equal("On", setting.twitterButton.StateName);
			// OpenFeint's dashboard; the leaderboard needs GameCenter, which is not available.
			int calls = AndroidActivity.Calls.Count;
			setting.leaderBoardButton.Tap();
			Engine.RunFrames(2);
			Assert.Equal(calls, AndroidActivity.Calls.Count);
			setting.openfeintButton.Tap();
			Assert.True(Host.Run(() => AndroidActivity.CallsNamed("openFeintShowDashboard").Length > 0));
			Assert.NotEmpty(AndroidActivity.CallsNamed("openFeintInit"));
		} finally {
			PlayerPrefs.DeleteKey(fb);
			PlayerPrefs.DeleteKey(tw);
			// The static login flags are reset so no later test starts linked.
			Twitter.isLoggedIn = Facebook.isLoggedIn = false;
			GameModels.user.Image("1");
			ToMap();
		}
	}

	[Fact]
	public void HelpScreenListsItsPagesAndOpensTheHelpPage()
	{
		try {
			ToOffice();
			var help = Screen<HelpController>("HelpScene", o => o.HelpButtonTap(), c => {
				var root = c.transform;
				c.panels = Panels(root, "HelpPanel");
				c.naviPanels = Panels(root, "NaviHelpPanel");
				var list = c.helpListController = Add<HelpListController>("List", root);
				list.list = Add<UIScrollList>("Scroll", root);
				// Three models with ids 1 to 3; each row's image child is expected to be named
				// help_ followed by the id, in order.
				list.listModel = new[] { new HelpModel { id = 1 }, new HelpModel { id = 2 }, new HelpModel { id = 3 } };
				var row = list.listItem = Go("Row", null, true);
				row.AddComponent<UIListItemContainer>();
				Go("Image", row.transform);
				Add<HelpItemController>("HelpItemController", row.transform);
			});
			var rows = help.helpListController.list;
			Assert.True(Host.Run(() => rows.Count == 3));
			for (int i = 0; i < 3; i++)
				Assert.StartsWith("help_" + (i + 1), ((Component)rows.GetItem(i)).transform.Find("Image").Cast<Transform>().Single().name);
			help.MoreDetailsButtonTap();
			Assert.Equal(new object[] { OpenURLManager.HELP, "Help" }, AndroidActivity.CallsNamed("webViewGet").Last().Args);
			Move(help.BackToOfficeButtonTap, "OfficeScene");
			// Leaving the help screen destroys its list, which Unity's == reports as null.
			Assert.True(rows == null);
		} finally { ToMap(); }
	}

	// What the tutorial scene holds; each state's panel is named TutorialPanel_<state>.
	static TutorialController Tutorial(params string[] states)
	{
		// Built directly, not through Move; the controller is on the root with its panels under
		// it.
		var root = Go("TutorialScene").transform;
		var t = root.gameObject.AddComponent<TutorialController>();
		// States "0" and "0a" give panels TutorialPanel_0 and TutorialPanel_0a.
		t.panels = Panels(root, states.Select(p => "TutorialPanel_" + p).ToArray());
		t.onceImage = Add<PackedSprite>("Once", root);
		t.startChara = Add<PackedSprite>("Start", root);
		t.finishChara = Add<PackedSprite>("Finish", root);
		t.common = Go("Common", root).transform;
		t.arrow = Add<Animation>("Arrow", root).transform;
		t.imageBox = Go("ImageBox", root).transform;
		return t;
	}

	// A map controller's GoToEnd, as the map scene's object would run it.
	static void MapGoToEnd<T>(Action<T> setUp, Action<T> goToEnd) where T : MonoBehaviour
	{
		var go = new GameObject(typeof(T).Name);
		// The object stays inactive, so the controller's own Unity event methods don't run; only
		// setUp and goToEnd act on it.
		go.active = false;
		var c = go.AddComponent<T>();
		setUp(c);
		goToEnd(c);
		Host.Destroy(go);
	}

	static void ShipmentEnds()
	{
		MapGoToEnd<MapShippingController>(c => c.panels = Panels(c.transform), c => c.GoToEnd());
	}

	static void Tidy(TutorialController t)
	{
		// Tests set the flag to false so the tutorial starts; here it is set back to true.
		TutorialController.quest1Clear = true;
		// Each tutorial key plus the user suffix is deleted, for example TutorialShipping plus
		// u1001, so tutorials can start again.
		foreach (var k in TutorialController.tutorials) PlayerPrefs.DeleteKey(k + "u1001");
		if (t != null) Host.Destroy(t.gameObject);
	}

	[Fact]
	public void ShippingTutorialAdvancesWithThePlayerAndDoesNotStartAgain()
	{
		Host.Boot();
		TutorialController t = null;
		try {
			TutorialController.quest1Clear = false;
			// Panels for each state this test goes through; Host.Run then waits until the first
			// one is shown.
			t = Tutorial("0", "0a", "1", "6", "10");
			Assert.True(Host.Run(() => t.panels.CurrentPanelName == "TutorialPanel_0"));
			Assert.Equal("Secretary", t.startChara.CurrentAnim);
			// Starting marks the per-user key Started; the end of the first shipment changes it to
			// Finish.
			Assert.Equal("Started", PlayerPrefs.GetString("TutorialShippingu1001"));
			t.ButtonTap0();
			Assert.Equal("TutorialPanel_0a", t.panels.CurrentPanelName);
			// The static call moves the tutorial on and puts that state's image in the image box.
			TutorialController.ShippingState("1");
			Assert.Equal("TutorialPanel_1", t.panels.CurrentPanelName);
			Assert.StartsWith("tutorial_1", t.imageBox.Cast<Transform>().Single().name);
			// The first shipment's end finishes it and goes on with state 6; the arrive push to 10.
			ShipmentEnds();
			Assert.Equal("TutorialPanel_6", t.panels.CurrentPanelName);
			Assert.Equal("Finish", PlayerPrefs.GetString("TutorialShippingu1001"));
			Host.Server.Push("{\"type\":\"arrive\",\"shipping_id\":\"s1\"}");
			Assert.True(Host.Run(() => t.panels.CurrentPanelName == "TutorialPanel_10"));
			// Kept per user: a new start shows nothing.
			Host.Destroy(t.gameObject);
			t = Tutorial("0");
			Engine.RunFrames(2);
			Assert.Null(t.panels.CurrentPanelName);
			// No current state once the tutorial is finished for this user.
			Assert.Equal("", TutorialController.GetCurrentState());
		} finally { Tidy(t); }
	}

	[Fact]
	public void DecorationTutorialFollowsTheResultAndThePlacedDecoration()
	{
		Host.Boot();
		TutorialController t = null;
		try {
			TutorialController.quest1Clear = false;
			t = Tutorial("0", "6", "12", "13", "16", "17");
			Assert.True(Host.Run(() => t.panels.CurrentPanelName == "TutorialPanel_0"));
			ShipmentEnds();
			// After the shipment ends, the end of the results step moves the tutorial to state 12.
			MapGoToEnd<MapResultsController>(c => { c.panels = Panels(c.transform); c.naviPanels = Panels(c.transform); }, c => c.GoToEnd());
			Assert.Equal("TutorialPanel_12", t.panels.CurrentPanelName);
			TutorialController.DecoState("13");
			Engine.Frame();
			Assert.StartsWith("tutorial_13", t.imageBox.Cast<Transform>().Single().name);
			// A decoration placed with the event argument true moves the tutorial to state 16.
			EventDispatcher.dispatchEvent("NewDecoPutEvent", true);
			Assert.Equal("TutorialPanel_16", t.panels.CurrentPanelName);
			TutorialController.DecoState("17");
			Assert.Equal("TutorialPanel_17", t.panels.CurrentPanelName);
			Assert.Equal("Secretary", t.finishChara.CurrentAnim);
		} finally { Tidy(t); }
	}

	[Fact]
	public void OneTimeTipShowsOnce()
	{
		Host.Boot();
		TutorialController t = null;
		try {
			// Only the one-time tip panel exists; `quest1Clear` is not changed here.
			t = Tutorial("Once");
			Engine.RunFrames(2);
			TutorialController.OnceState("TutorialCity");
			Assert.Equal("TutorialPanel_Once", t.panels.CurrentPanelName);
			Assert.Equal("TutorialCity", t.onceImage.CurrentAnim);
			t.OkButtonTap();
			Assert.Null(t.panels.CurrentPanelName);
			Assert.Equal("Finish", PlayerPrefs.GetString("TutorialCityu1001"));
			// The key for this tip is Finish now, so it doesn't show again, while a different tip
			// still shows.
			TutorialController.OnceState("TutorialCity");
			Assert.Null(t.panels.CurrentPanelName);
			TutorialController.OnceState("TutorialHelpTicket");
			Assert.Equal("TutorialHelpTicket", t.onceImage.CurrentAnim);
		} finally { Tidy(t); }
	}
}
