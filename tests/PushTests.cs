// Jobs SRV-3, SRV-4, SRV-5, SRV-6, PSH-1, TRC-1, TRC-2: server pushes, reconnection, the info banner, the push token, tracking.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test that starts from Listener() ends in Done() inside a finally block. The tests also undo
/// their own changes to gas, cash, partners, cheers, info entries, replies and PlayerPrefs, so
/// later tests start from the booted state.
/// </summary>
public class PushTests
{
	/// <summary>
	/// The user object put into push payloads. The banner test expects "Bobby" to appear in the
	/// cheer text, and the cleanup removes cheers by this name.
	/// </summary>
	const string Bobby = "{\"id\":\"u2002\",\"name\":\"Bobby\",\"image\":\"2\"}";
	/// <summary>
	/// Compared exactly with the ServerError alert's message after a drop with a request pending
	/// and after a refused reconnect.
	/// </summary>
	const string Unable = "We are unable to connect to the server at this time. Please log-in again.";

	/// <summary>
	/// A copy of the notifications taken once the map is ready, before any push. Tests count added
	/// news as news.Count + k, and Done writes the copy back.
	/// </summary>
	static List<UpdateModel.BaseUpdate> news;

	// What the persistent GUI scene holds for pushes, on the map once it is ready.
	static ServerUpdateListener Listener()
	{
		Host.Boot();
		MapReady();
		// A new list is made, so pushes that add to the user's notifications leave this snapshot
		// unchanged.
		news = new List<UpdateModel.BaseUpdate>(GameModels.user.Notifications());
		return new GameObject("ServerUpdateListener").AddComponent<ServerUpdateListener>();
	}

	// The news as they were (pushes add to them, each log-in adds init's notifications again) and the listener gone.
	static void Done(ServerUpdateListener listener)
	{
		// Both the in-memory list and the saved one are reset, because a test checks
		// LoadNotifications().Count.
		GameModels.user.Notifications(news);
		UpdateModel.SaveNotifications(news);
		Host.Destroy(listener.gameObject);
	}

	// The map scene reports it is ready, as MapController would, and the wipe comes off.
	static void MapReady()
	{
		// Returns without dispatching when no wipe is up, so a second call after a scene move back
		// to the map does no harm.
		if (!WipeController.GetWipeingFlag()) return;
		EventDispatcher.dispatchEvent<bool>("MapWipeReadyEvent", true);
		Assert.True(Host.Run(() => !WipeController.GetWipeingFlag()));
	}

	static List<UpdateModel.BaseUpdate> Info()
	{
		// Get can return null when nothing has been logged; the empty list keeps Count and Skip
		// usable in the asserts.
		return UIUpdateManager.InfoLog.Get() ?? new List<UpdateModel.BaseUpdate>();
	}

	// Pushes one update and runs frames until the game has handled it.
	static void Push(string json, Func<bool> handled)
	{
		Host.Server.Push(json);
		Assert.True(Host.Run(handled));
	}

	// Whether the log, from now on, gets a line holding text.
	static Func<bool> Logs(string text)
	{
		// The start index is captured now, so only lines logged after this call count. For
		// example, with 10 lines already logged, the closure scans from index 10 each time
		// Host.Run polls it.
		int from = Engine.LogLines.Count;
		return () => Engine.LogLines.Skip(from).Any(l => l.Contains(text));
	}

	// A field of the last request of the method: a string's value, else its JSON text.
	static string Field(string method, string name)
	{
		// Last throws if no request of that method was recorded, so call Field only after the
		// request is known to have been sent.
		var json = Host.Server.Requests.Last(r => r.method == method).json;
		// A string property comes back unquoted and any other as raw JSON, for example
		// {"quest":2}. A missing property gives null.
		return System.Text.Json.JsonDocument.Parse(json).RootElement.TryGetProperty(name, out var v)
			? (v.ValueKind == System.Text.Json.JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;
	}

	[Fact]
	public void PushesUpdateTheModelsAndLandInNewsOrInfo()
	{
		var listener = Listener();
		var user = GameModels.user;
		// Baselines taken before the pushes, used both in the asserts and in the restore.
		int gas = user.Gas(), cash = user.Cash(), partners = user.Partners(), info = Info().Count;
		var cheers = user.Shippings()["s1"].cheers;
		int cheerCount = cheers.Count;
		try {
			// gas_added adds no news, so its wait checks only the gas total.
			Push("{\"type\":\"gas_added\",\"added_gas\":5,\"gas\":45}", () => user.Gas() == gas + 5);
			// Each of the next four pushes adds exactly one notification, so the expected count
			// grows by one per step.
			Push("{\"type\":\"cash_added\",\"added_cash\":10,\"cash\":60,\"notification_id\":\"n1\"}", () => user.Notifications().Count == news.Count + 1);
			Push("{\"type\":\"partner_accepted\",\"offer_id\":\"pa1\",\"user\":" + Bobby + "}", () => user.Notifications().Count == news.Count + 2);
			Push("{\"type\":\"relay_offer\",\"offer_id\":\"ro9\",\"user\":" + Bobby + "}", () => user.Notifications().Count == news.Count + 3);
			Push("{\"type\":\"gift_refunded\",\"coin\":1510,\"refunded_coin\":10}", () => user.Notifications().Count == news.Count + 4);
			// own_cheer changes nothing the test can count, so the wait is for its log line.
			Push("{\"type\":\"own_cheer\",\"shipping_id\":\"s1\",\"elapsed\":130}", Logs("own_cheer"));
			// cheer, arrive, cash_about_to_expire and title each append one entry to the info log.
			Push("{\"type\":\"cheer\",\"shipping_id\":\"s1\",\"forwarded_distance\":2,\"forwarded_time\":60,\"elapsed\":180,\"user\":" + Bobby + "}", () => Info().Count == info + 1);
			Push("{\"type\":\"arrive\",\"shipping_id\":\"s2\"}", () => Info().Count == info + 2);
			Push("{\"type\":\"cash_about_to_expire\",\"message\":\"10 Cash expire soon\"}", () => Info().Count == info + 3);
			Push("{\"type\":\"title\",\"title\":2}", () => Info().Count == info + 4);

			Assert.Equal(60, user.Cash());
			// The purchase confirmation receives the push's notification_id.
			Assert.Equal("n1", AndroidActivity.CallsNamed("confirmPurchase").Last().Args[0]);
			Assert.Equal(partners + 1, user.Partners());
			// Newest first: the last four pushes in reverse order, with cash_added stored as
			// native_cash_added.
			Assert.Equal(new[] { "gift_refunded", "relay_offer", "partner_accepted", "native_cash_added" },
				user.Notifications().Take(4).Select(n => (string)n.raw["type"]));
			Assert.Equal(news.Count + 4, UpdateModel.LoadNotifications().Count);
			// The saved list also keeps the newest entry at index 0.
			Assert.Equal("gift_refunded", ((Hashtable)UpdateModel.LoadNotifications()[0])["type"]);
			Assert.Equal(new[] { UpdateModel.Type.CHEER, UpdateModel.Type.ARRIVE, UpdateModel.Type.CASH_ABOUT_TO_EXPIRE, UpdateModel.Type.TITLE },
				Info().Skip(info).Select(u => u.type));
			Assert.Equal("Bobby", cheers.Last().user.name);
			Assert.Equal(cheerCount + 1, cheers.Count);
		} finally {
			user.Gas(gas);
			user.Cash(cash);
			user.Partners(partners);
			// Only the entries this test added are removed, from the recorded count to the end.
			Info().RemoveRange(info, Info().Count - info);
			cheers.RemoveRange(cheerCount, cheers.Count - cheerCount);
			Done(listener);
		}
	}

	[Fact]
	public void OlderPushOfOneMethodIsIgnored()
	{
		var listener = Listener();
		int gas = GameModels.user.Gas();
		// Created before both pushes, so the "ignored" line is caught whichever push logs it.
		var ignored = Logs("ignored(old)");
		try {
			// Both arrive before the next frame: the newer is handled at once, the older after it and ignored.
			Host.Server.Push("{\"type\":\"gas_added\",\"method\":\"gas\",\"added_gas\":1}");
			Host.Server.Push("{\"type\":\"gas_added\",\"method\":\"gas\",\"added_gas\":2}");
			// Gives both pushes time to arrive before Host.Run runs any frame.
			Thread.Sleep(300);
			Assert.True(Host.Run(ignored));
			// gas + 2, not gas + 3: only the newer push's amount was applied.
			Assert.Equal(gas + 2, GameModels.user.Gas());
		} finally {
			GameModels.user.Gas(gas);
			Done(listener);
		}
	}

	[Fact]
	public void ManyPushesWhileFramesRunAreAllDelivered()
	{
		Host.Boot();
		var probe = new GameObject("UpdateProbe").AddComponent<Scenes.Probe>();
		// Every dispatched "update" event calls Probe.On, which adds its value to seen.
		EventDispatcher.addEventListener("update", probe, "On");
		// The pushes arrive while the frames run, as a busy server's do.
		var pusher = new Thread(() => { for (int i = 0; i < 20000; i++) Host.Server.Push("{\"type\":\"gas_added\"}"); });
		try {
			pusher.Start();
			// On failure, the message shows how many updates arrived.
			Assert.True(Host.Run(() => probe.seen.Count == 20000), probe.seen.Count + " of 20000");
		} finally {
			// Joined before the listener is removed, so no push is still being sent during
			// cleanup.
			pusher.Join();
			EventDispatcher.removeEventListener("update", probe, "On");
			Host.Destroy(probe.gameObject);
		}
	}

	[Fact]
	public void MasterUpdatePushReloadsTheNamedMasters()
	{
		var listener = Listener();
		// Kept so the finally block can check that the original name comes back.
		string farmton = GameModels.master.spots[2].name;
		try {
			// Replaces only the quoted name, so the changed reply shows whether spot/list was
			// fetched again.
			Host.Server.SetReply("spot/list", Host.Server.GetReply("spot/list").Replace("\"" + farmton + "\"", "\"Farmville\""));
			// Cleared so that Host.Methods() lists only the reload requests.
			Host.Server.ClearRequests();
			var noSuch = Logs("No such master.");
			Push("{\"type\":\"master_update\",\"data\":[\"decoration\",\"cargo\",\"vehicle\",\"gift\",\"spots\",\"ships\"]}",
				() => GameModels.master.spots[2].name == "Farmville");
			// Six names are pushed but only four requests are expected, in push order; the log
			// check shows that at least one name was reported as unknown.
			Assert.Equal(new[] { "decoration/list", "cargo/available", "gift/list", "spot/list" }, Host.Methods());
			Assert.True(noSuch());
		} finally {
			Host.Server.ResetReplies();
			// Replies are reset first, so this reload brings back the original spot name.
			Push("{\"type\":\"master_update\",\"data\":[\"spots\"]}", () => GameModels.master.spots[2].name == farmton);
			Done(listener);
		}
	}

	[Fact]
	public void DroppedConnectionWithNothingPendingLogsInAgain()
	{
		var listener = Listener();
		try {
			Host.Server.ClearRequests();
			var relogged = Logs("successed re login.");
			Host.Server.DropConnections();
			Assert.True(Host.Run(relogged));
			// A login request alone, with the stored account name and the saved password, and no
			// alert on top.
			Assert.Equal(new[] { "auth/login" }, Host.Methods());
			Assert.Equal("player1", Field("auth/login", "login"));
			Assert.Equal(PlayerPrefs.GetString(AuthModel.KEY_PASSWORD), Field("auth/login", "password"));
			Assert.Null(Host.TopAlert());
		} finally {
			Done(listener);
		}
	}

	// The alert shows msg; its OK closes the alerts and goes back to the login scene, which logs in again and returns to the map.
	static void OkGoesBackToLogin(string msg)
	{
		Assert.True(Host.Run(() => Host.TopAlert() != null));
		Assert.Equal("ServerError", Host.TopAlert()["type"]);
		Assert.Equal(msg, ((Hashtable)Host.TopAlert()["data"])["message"]);
		// Counted before OK, so only scenes loaded afterwards are checked.
		int scenes = Engine.LoadedScenes.Count;
		AlertController.GetInstance().OkButtonTap();
		Assert.Null(Host.TopAlert());
		// The scene is already Login when OkButtonTap returns, before any frame runs.
		Assert.Equal("Login", SceneController.currentScene);
		Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(scenes).Contains("LoginScene")));
		// Given 60f to cover the login round trip and the loading of the map scene.
		Assert.True(Host.Run(() => SceneController.currentScene == "Map" && Engine.LoadedScenes.Skip(scenes).Contains("MapScene"), 60f));
		// Removes the wipe left by the move back to the map, as Listener does.
		MapReady();
	}

	[Fact]
	public void DropWithARequestPendingOrAFailedReconnectOpensTheUnableToConnectAlert()
	{
		var listener = Listener();
		try {
			// No frame runs until the drop is seen, so the request's callback is still pending.
			var dropped = Logs("disconnected with 1 active requests");
			GameServer.CallApi("user/stat", null, data => { });
			Host.Server.DropConnections();
			Assert.True(SpinWait.SpinUntil(dropped, 5000));
			Thread.Sleep(100);
			OkGoesBackToLogin(Unable);

			// With connections refused, the reconnect after this drop fails and opens the same
			// alert.
			Host.Server.Refuse = true;
			Host.Server.DropConnections();
			Assert.True(Host.Run(() => Host.TopAlert() != null));
			// Reset before OK so that the login after the alert can connect.
			Host.Server.Refuse = false;
			OkGoesBackToLogin(Unable);
		} finally {
			Host.Server.Refuse = false;
			AlertController.GetInstance().CloseAllAlert();
			Done(listener);
		}
	}

	[Fact]
	public void LogoutPushOpensTheSameAccountAlert()
	{
		var listener = Listener();
		try {
			// A same_user logout push alone is enough to open the alert.
			Host.Server.Push("{\"type\":\"logout\",\"logout\":\"same_user\"}");
			OkGoesBackToLogin("Someone has logged in with the same account. Please log-in again.");
		} finally {
			AlertController.GetInstance().CloseAllAlert();
			Done(listener);
		}
	}

	[Fact]
	public void InfoBannerShowsEachInfoItemInTurn()
	{
		var listener = Listener();
		var scene = new GameObject("InfoScene");
		var banner = scene.AddComponent<InfoController>();
		banner.panel = new GameObject("InfoPanel").AddComponent<UIInteractivePanel>();
		banner.icon = new GameObject("InfoIcon").AddComponent<PackedSprite>();
		banner.infoText = new GameObject("InfoText").AddComponent<SpriteText>();
		// All three parts hang under one root, so destroying scene removes them together.
		banner.panel.transform.parent = banner.icon.transform.parent = banner.infoText.transform.parent = scene.transform;
		try {
			int info = Info().Count;
			Push("{\"type\":\"cheer\",\"shipping_id\":\"s1\",\"elapsed\":180,\"user\":" + Bobby + "}", () => Info().Count == info + 1);
			Push("{\"type\":\"arrive\",\"shipping_id\":\"s2\"}", () => Info().Count == info + 2);
			Push("{\"type\":\"cash_about_to_expire\",\"message\":\"soon\"}", () => Info().Count == info + 3);
			Push("{\"type\":\"title\",\"title\":1}", () => Info().Count == info + 4);
			var shown = new List<string>();
			Assert.True(Host.Run(() => {
				// Records each new text seen while the panel shows, and stops once something has
				// been shown and the panel is hidden again.
				if (banner.panel.IsShowing && shown.LastOrDefault() != banner.infoText.Text) shown.Add(banner.infoText.Text);
				return shown.Count > 0 && !banner.panel.IsShowing;
			}, 30f));
			string lang = GameModels.user.Language();
			// The last four texts are compared, in push order. The title text uses titles[1]
			// because the push sent title 1.
			Assert.Equal(new[] { WordManager.W75[lang] + " from Bobby", (string)WordManager.W74[lang], (string)WordManager.W78[lang],
				"Get " + GameModels.master.titles[1].name }, shown.Skip(shown.Count - 4));
			Assert.Empty(Info());
			// The banner has used up the whole info log and cleared its text.
			Assert.Equal("", banner.infoText.Text);
		} finally {
			GameModels.user.Shippings()["s1"].cheers.RemoveAll(c => c.user.name == "Bobby");
			Host.Destroy(scene);
			Done(listener);
		}
	}

	[Fact]
	public void PushTokenIsSentOnceAfterLogInAndRetriedAfterAFailure()
	{
		Host.Boot();
		try {
			Host.Server.ClearRequests();
			// The error reply makes the first registration fail.
			Host.Server.SetReply("user/register_device_token_for_push_notification", "{\"status\":\"error\",\"error\":\"Invalid\"}");
			var failed = Logs("could not send token to server: tok-1");
			AndroidActivity.Reply("PushNotification", "onToken", "tok-1");
			Assert.True(Host.Run(failed));
			Assert.Equal("android", Field("user/register_device_token_for_push_notification", "device_type"));
			Assert.Equal("tok-1", Field("user/register_device_token_for_push_notification", "token"));
			// A token is saved only after a successful send.
			Assert.False(PlayerPrefs.HasKey(PushNotification.SAVED_TOKEN_KEY));

			Host.Server.ResetReplies();
			AndroidActivity.Reply("PushNotification", "onToken", "tok-1");
			Assert.True(Host.Run(() => PlayerPrefs.GetString(PushNotification.SAVED_TOKEN_KEY) == "tok-1"));
			// The same token again: the frames give it a chance to send, and the count proves it
			// does not, with one failed and one successful request.
			AndroidActivity.Reply("PushNotification", "onToken", "tok-1");
			Engine.RunFrames(5);
			Assert.Equal(2, Host.Methods().Count(m => m == "user/register_device_token_for_push_notification"));
		} finally {
			Host.Server.ResetReplies();
			// Clears both the static token and the saved key, so later boots start without a
			// token.
			PushNotification.token = null;
			PlayerPrefs.DeleteKey(PushNotification.SAVED_TOKEN_KEY);
		}
	}

	[Fact]
	public void UserTrackerLogSendsTrack()
	{
		Host.Boot();
		Host.Server.ClearRequests();
		UserTracker.log("quest_start", new Hashtable { { "quest", 2 } });
		Assert.True(Host.Run(() => Host.Methods().Contains("user/track")));
		Assert.Equal("quest_start", Field("user/track", "id"));
		// The hashtable is sent as JSON text in desc.
		Assert.Equal("{\"quest\":2}", Field("user/track", "desc"));
		// A numeric id is sent too and read back as "42"; with no hashtable, desc is left out and
		// Field returns null.
		UserTracker.log(42L);
		// Two requests, because the list was cleared before the first log call.
		Assert.True(Host.Run(() => Host.Methods().Length == 2));
		Assert.Equal("42", Field("user/track", "id"));
		Assert.Null(Field("user/track", "desc"));
	}

	[Fact]
	public void StartConnectsTapjoy()
	{
		Host.Boot();
		// Boot alone has connected Tapjoy at least once.
		Assert.True(Tapjoy.connectCount > 0);
	}
}
