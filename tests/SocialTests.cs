// Jobs SOC-1 … SOC-10: the social bridges (Facebook, Twitter, OpenFeint, GameCenter), the web view, and
// the models no screen reaches. The activity stand-in records each call; a test sends the native reply.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives a bridge through its static API or a native reply, then checks three things:
/// the activity calls made after its mark, the server requests and the callback answers. Most tests
/// call Begin first and put the login flags and server replies back through Reset in finally.
/// </summary>
public class SocialTests
{
	/// <summary>
	/// Count of AndroidActivity.Calls when Begin ran; Calls skips that many entries, so calls made
	/// by earlier tests or by the boot are never matched.
	/// </summary>
	int mark;
	/// <summary>
	/// The login flags found by Begin, written back by Reset so later tests see the state they had
	/// before this one forced both to false.
	/// </summary>
	bool facebookWas, twitterWas;

	// Boots once, forgets earlier requests, marks where this test's activity calls start; logged out.
	void Begin()
	{
		Host.Boot();
		facebookWas = Facebook.isLoggedIn;
		twitterWas = Twitter.isLoggedIn;
		// Both bridges start logged out, so every login path in these tests begins from the same
		// state.
		Facebook.isLoggedIn = Twitter.isLoggedIn = false;
		// Only this test's requests stay, so Sent and Host.Methods cannot pick up a request left
		// by an earlier test.
		Host.Server.ClearRequests();
		// Read under the lock on the call list, the same lock Calls takes while it filters.
		lock (AndroidActivity.Calls) mark = AndroidActivity.Calls.Count;
	}

	AndroidCall[] Calls(string method)
	{
		// The matching calls after the mark, in the order they were made, copied into an array
		// inside the lock so later appends do not change what the test holds.
		lock (AndroidActivity.Calls) return AndroidActivity.Calls.Skip(mark).Where(c => c.Method == method).ToArray();
	}

	// Waits for the method's request and gives its fields as strings.
	static Dictionary<string, string> Sent(string method)
	{
		// The assertion fails, naming the method, if Host.Run does not report the request as sent.
		Assert.True(Host.Run(() => Host.Methods().Contains(method)), method + " not sent");
		// The last request with that method is used, so a retried request is read from its newest
		// send.
		string json = Host.Server.Requests.Last(r => r.method == method).json;
		if (json == "") return new Dictionary<string, string>();
		// Each top-level property becomes its JsonElement.ToString text, so a number such as 3600
		// compares as "3600".
		return JsonDocument.Parse(json).RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ToString());
	}

	// The native reply, as the activity would send it to the receiver object.
	static void Native(string receiver, string method, string arg)
	{
		AndroidActivity.Reply(receiver, method, arg);
		// One frame after the reply lets the receiver handle it before the test looks at requests,
		// calls or answers.
		Engine.Frame();
	}

	void Reset()
	{
		// Drops any reply a test set with SetReply before the flags are restored.
		Host.Server.ResetReplies();
		Facebook.isLoggedIn = facebookWas;
		Twitter.isLoggedIn = twitterWas;
	}

	[Fact]
	public void FacebookLoginSendsTheTokenAndAnswersTheCallbackOnce()
	{
		Begin();
		var answers = new List<string>();
		try {
			// A null error is recorded as "ok", so successes and failures land in one list in the
			// order they were answered.
			Facebook.login((err, data) => answers.Add(err ?? "ok"));
			// The login call hands the app id to the activity as its first argument.
			Assert.Equal(Facebook.APP_ID, Calls("facebookLogin").Single().Args[0]);
			// The reply "3600|tok|en" is expected to give expires "3600" and access_token
			// "tok|en": it is split at the first bar only, and the rest stays the token.
			Native("Facebook", "onLoginComplete", "3600|tok|en");
			var sent = Sent("facebook/login");
			Assert.Equal("3600", sent["expires"]);
			Assert.Equal("tok|en", sent["access_token"]);
			Assert.True(Host.Run(() => answers.Count > 0));
			// A second completion after the callback already ran must add nothing: the list still
			// holds one "ok".
			Native("Facebook", "onLoginComplete", "");
			Assert.Equal(new[] { "ok" }, answers);
			Assert.True(Facebook.isLoggedIn);
		} finally { Reset(); }
	}

	[Fact]
	public void FacebookLoginCancelErrorAndRefusedTokenReachTheCallback()
	{
		Begin();
		var answers = new List<string>();
		try {
			// Three logins in a row, each ended a different way: a cancel gives "canceled", a
			// native error passes its text, and a server error passes its message field, not its
			// error code.
			Facebook.login((err, data) => answers.Add(err));
			Native("Facebook", "onLoginCanceled", "");
			Facebook.login((err, data) => answers.Add(err));
			Native("Facebook", "onLoginError", "network down");
			Host.Server.SetReply("facebook/login", "{\"status\":\"error\",\"error\":\"InvalidToken\",\"message\":\"bad token\"}");
			Facebook.login((err, data) => answers.Add(err));
			Native("Facebook", "onLoginComplete", "3600|tok");
			Assert.True(Host.Run(() => answers.Count == 3));
			Assert.Equal(new[] { "canceled", "network down", "bad token" }, answers);
		} finally { Reset(); }
	}

	[Fact]
	public void FacebookPostSharesTheMessage()
	{
		Begin();
		string answer = "none";
		try {
			// The message goes out as the message field of facebook/share, and a successful reply
			// answers the callback with a null error.
			Facebook.postActivity("No.3 completed!", (err, msg) => answer = err);
			Assert.Equal("No.3 completed!", Sent("facebook/share")["message"]);
			Assert.True(Host.Run(() => answer == null));
		} finally { Reset(); }
	}

	[Fact]
	public void FacebookPostOnAuthErrorLogsOutLogsInAndRetriesOtherErrorsReachTheCallback()
	{
		Begin();
		var answers = new List<string>();
		try {
			// With AccessTokenNotFound the bridge logs out and logs in again; once the login
			// completes, the share is sent a second time and the callback is answered once, with
			// success.
			Host.Server.SetReply("facebook/share", "{\"status\":\"error\",\"error\":\"AccessTokenNotFound\",\"message\":\"no token\"}");
			Facebook.postActivity("hello", (err, msg) => answers.Add(err ?? "ok"));
			Assert.True(Host.Run(() => Calls("facebookLogin").Length == 1));
			Assert.Single(Calls("facebookLogout"));
			Host.Server.ResetReplies();
			Native("Facebook", "onLoginComplete", "");
			Assert.True(Host.Run(() => answers.Count == 1));
			Assert.Equal(2, Host.Methods().Count(m => m == "facebook/share"));
			// Duplicate is not treated as an auth error: no retry, and its message reaches the
			// callback.
			Host.Server.SetReply("facebook/share", "{\"status\":\"error\",\"error\":\"Duplicate\",\"message\":\"duplicate post\"}");
			Facebook.postActivity("hello", (err, msg) => answers.Add(err));
			Assert.True(Host.Run(() => answers.Count == 2));
			Assert.Equal(new[] { "ok", "duplicate post" }, answers);
		} finally { Reset(); }
	}

	[Fact]
	public void WebViewShareAndInviteAreDoneAndAnsweredToTheActivity()
	{
		Begin();
		// SHARE_MESSAGE is static and is put back in finally, so the change does not reach other
		// tests.
		string before = Facebook.SHARE_MESSAGE;
		try {
			Facebook.SHARE_MESSAGE = "Join me!";
			// A sharePost from the native side posts SHARE_MESSAGE and then reports
			// webViewShareComplete to the activity.
			Native("Facebook", "sharePost", "");
			Assert.Equal("Join me!", Sent("facebook/share")["message"]);
			Assert.True(Host.Run(() => Calls("webViewShareComplete").Length == 1));
			// The friend id given to inviteFriend is sent as the id field and handed back to the
			// activity when the invite completes.
			Native("Facebook", "inviteFriend", "fb42");
			Assert.Equal("fb42", Sent("facebook/invite")["id"]);
			Assert.True(Host.Run(() => Calls("webViewInviteComplete").Length == 1));
			Assert.Equal("fb42", Calls("webViewInviteComplete")[0].Args[0]);
		} finally { Facebook.SHARE_MESSAGE = before; Reset(); }
	}

	[Fact]
	public void WebViewShareAndInviteFailuresAreAnsweredToTheActivity()
	{
		Begin();
		try {
			Host.Server.SetReply("facebook/share", "{\"status\":\"error\",\"error\":\"Limit\",\"message\":\"too many posts\"}");
			Host.Server.SetReply("facebook/invite", "{\"status\":\"error\",\"error\":\"Limit\",\"message\":\"too many invites\"}");
			Native("Facebook", "sharePost", "");
			Native("Facebook", "inviteFriend", "fb42");
			// Both failures are answered to the activity, each with the server's message as the
			// first argument.
			Assert.True(Host.Run(() => Calls("webViewShareFailed").Length == 1 && Calls("webViewInviteFailed").Length == 1));
			Assert.Equal("too many posts", Calls("webViewShareFailed")[0].Args[0]);
			Assert.Equal("too many invites", Calls("webViewInviteFailed")[0].Args[0]);
		} finally { Reset(); }
	}

	[Fact]
	public void FacebookFriendsAndProfileImageComeFromTheServer()
	{
		Begin();
		object friends = null;
		string image = null;
		try {
			// The friends list arrives as an ArrayList of Hashtables. The profile image uses the
			// server's default reply, which is why no reply is set for it.
			Host.Server.SetReply("facebook/friends", "{\"status\":\"ok\",\"friends\":[{\"id\":\"fb7\",\"name\":\"Ann\"}]}");
			Facebook.getFriends((err, data) => friends = data);
			Facebook.getProfileImage(data => image = (string)data["image"]);
			Assert.True(Host.Run(() => friends != null && image != null));
			Assert.Equal("Ann", ((Hashtable)((ArrayList)friends)[0])["name"]);
			Assert.Equal("https://localhost/images/facebook-profile.png", image);
			// A plain error, with no nested response, is answered with its message.
			Host.Server.SetReply("facebook/friends", "{\"status\":\"error\",\"error\":\"Limit\",\"message\":\"too many requests\"}");
			string error = null;
			Facebook.getFriends((err, data) => error = err);
			Assert.True(Host.Run(() => error != null));
			Assert.Equal("too many requests", error);
		} finally { Reset(); }
	}

	[Fact]
	public void FriendsPageOpensWithTheTokenAndSendsPartnerRequests()
	{
		Begin();
		var messages = new List<string>();
		try {
			WebView.openFacebookFriends((err, msg) => messages.Add(msg));
			Assert.True(Host.Run(() => Calls("webViewOpenFacebookFriends").Length == 1));
			// The page is opened with its URL and a query carrying the token, here token-u1001.
			Assert.Equal(new object[] { Config.webUrlPrefix + "/facebook/friends", "token=token-u1001" }, Calls("webViewOpenFacebookFriends")[0].Args);
			Native("WebView", "sendPartnerRequest", "u2002");
			// A partner request from the page is sent as the user field of partner/offer and
			// echoed back to the activity on success.
			Assert.Equal("u2002", Sent("partner/offer")["user"]);
			Assert.True(Host.Run(() => Calls("webViewSendingPartnerRequestComplete").Length == 1));
			Assert.Equal("u2002", Calls("webViewSendingPartnerRequestComplete")[0].Args[0]);
			Native("WebView", "onMessage", "sent");
			Native("WebView", "onMessage", "close");
			// Messages after "close" are not passed on: "late" never reaches the callback.
			Native("WebView", "onMessage", "late");
			Assert.Equal(new[] { "sent", "close" }, messages);
		} finally { Reset(); }
	}

	[Fact]
	public void FriendsPageTokenErrorOpensNoPageAndRefusedOfferIsAnswered()
	{
		Begin();
		// The cached token is a private static field, reached by reflection and restored in
		// finally.
		var token = typeof(WebView).GetField("statelessToken", BindingFlags.NonPublic | BindingFlags.Static);
		object cached = token.GetValue(null);
		try {
			// With no cached token the page must first ask auth/generate_token.
			token.SetValue(null, null);
			Host.Server.SetReply("auth/generate_token", "{\"status\":\"error\",\"error\":\"Failed\",\"message\":\"no token\"}");
			WebView.openTwitterFriends(null);
			Sent("auth/generate_token");
			// One more frame lets the refused token reply be handled; the friends page must then
			// not be opened.
			Engine.Frame();
			Assert.Empty(Calls("webViewOpenTwitterFriends"));
			Host.Server.SetReply("partner/offer", "{\"status\":\"error\",\"error\":\"AlreadyPartner\",\"message\":\"already partners\"}");
			Native("WebView", "sendPartnerRequest", "u2002");
			Assert.True(Host.Run(() => Calls("webViewSendingPartnerRequestFailed").Length == 1));
			Assert.Equal("already partners", Calls("webViewSendingPartnerRequestFailed")[0].Args[0]);
		} finally { token.SetValue(null, cached); Reset(); }
	}

	[Fact]
	public void WebViewGetOpensThePageWithItsTitle()
	{
		Begin();
		// With a title both the URL and the title are passed; without one, only the URL.
		WebView.get(OpenURLManager.HELP, "Help", null);
		WebView.get(OpenURLManager.HELP);
		var calls = Calls("webViewGet");
		Assert.Equal(new object[] { OpenURLManager.HELP, "Help" }, calls[0].Args);
		Assert.Equal(new object[] { OpenURLManager.HELP }, calls[1].Args);
	}

	[Fact]
	public void OpenFeintLogsInAndOpensItsScreensAndFriendsPage()
	{
		Begin();
		// playerId is static and is restored in finally.
		string playerWas = OpenFeint.playerId;
		try {
			// The native login sends the player id to the server and keeps it in
			// OpenFeint.playerId.
			Native("OpenFeint", "onLoginComplete", "of77");
			Assert.Equal("of77", Sent("openfeint/login")["player_id"]);
			Assert.Equal("of77", OpenFeint.playerId);
			OpenFeint.showFriends(OpenFeint.playerId, null);
			Assert.Single(Calls("openFeintGetFriends"));
			Native("OpenFeint", "onReceiveFriends", "[\"of8\"]");
			Assert.True(Host.Run(() => Calls("webViewOpenOpenFeintFriends").Length == 1));
			Assert.Equal(new object[] { Config.webUrlPrefix + "/openfeint/friends", "hide_invite=1&token=token-u1001&friends=" + WWW.EscapeURL("[\"of8\"]") },
				Calls("webViewOpenOpenFeintFriends")[0].Args);
			OpenFeint.showDashboard();
			OpenFeint.showLeaderboard("lb1");
			OpenFeint.showAchievements();
			OpenFeint.reportAchievement("ach1", 100f);
			Assert.Single(Calls("openFeintShowDashboard"));
			Assert.Equal("lb1", Calls("openFeintShowLeaderboard")[0].Args[0]);
			Assert.Single(Calls("openFeintShowAchievements"));
			Assert.Equal(new object[] { "ach1", 100f }, Calls("openFeintReportAchievement")[0].Args);
			// Checked with CallsNamed rather than the mark-limited Calls.
			Assert.NotEmpty(AndroidActivity.CallsNamed("openFeintInit"));
		} finally { OpenFeint.playerId = playerWas; Reset(); }
	}

	[Fact]
	public void GameCenterIsNotAvailableAndAnswersLoginWhateverTheServerSays()
	{
		Begin();
		var answers = new List<string>();
		bool initializedWas = GameCenter.isInitialized;
		// Forced false so isAvailable reports false; the old value is restored in finally.
		GameCenter.isInitialized = false;
		try {
			Assert.False(GameCenter.isAvailable());
			// The server refuses the login, yet the callback is expected to get a null error,
			// recorded as "ok".
			Host.Server.SetReply("gamecenter/login", "{\"status\":\"error\",\"error\":\"Failed\",\"message\":\"refused\"}");
			GameCenter.login((err, data) => answers.Add(err ?? "ok"));
			Native("GameCenter", "onLoginComplete", "gc5");
			Assert.Equal("gc5", Sent("gamecenter/login")["player_id"]);
			Assert.True(Host.Run(() => answers.Count == 1));
			Assert.Equal("ok", answers[0]);
			// Only log lines written after this count are searched for the unsupported notice.
			int logs = Engine.LogLines.Count;
			GameCenter.showFriends(null);
			Native("GameCenter", "onReceiveFriends", "[]");
			Assert.Contains(Engine.LogLines.Skip(logs), l => l.Contains("Game Center is not supported"));
		} finally { GameCenter.isInitialized = initializedWas; Reset(); }
	}

	[Fact]
	public void TwitterLogsInThroughTheActivityPostsGetsTheImageAndLogsOut()
	{
		Begin();
		var answers = new List<string>();
		string image = null;
		try {
			// The callback's argument is cast to string before a null is turned into "ok".
			Twitter.login(err => answers.Add((string)err ?? "ok"));
			Assert.Single(Calls("twitterLogin"));
			// "tok|sec" is split at the bar into access_token and access_token_secret.
			Native("Twitter", "onLoginComplete", "tok|sec");
			var sent = Sent("twitter/login");
			Assert.Equal("tok", sent["access_token"]);
			Assert.Equal("sec", sent["access_token_secret"]);
			Assert.True(Host.Run(() => answers.Count == 1));
			Twitter.postActivity("No.3 completed!", err => answers.Add(err ?? "ok"));
			Assert.Equal("No.3 completed!", Sent("twitter/share")["message"]);
			Twitter.getProfileImage(data => image = (string)data["image"]);
			Assert.True(Host.Run(() => answers.Count == 2 && image != null));
			Assert.Equal("https://localhost/images/twitter-profile.png", image);
			// Logout both calls the activity and clears isLoggedIn, checked right after without
			// waiting.
			Twitter.logout();
			Assert.Single(Calls("twitterLogout"));
			Assert.False(Twitter.isLoggedIn);
			Assert.Equal(new[] { "ok", "ok" }, answers);
		} finally { Reset(); }
	}

	[Fact]
	public void TwitterCancelAuthRetryAndWebViewShare()
	{
		Begin();
		var answers = new List<string>();
		string before = Twitter.SHARE_MESSAGE;
		try {
			Twitter.login(err => answers.Add((string)err));
			// The cancel is answered within the Native frame, so no wait is needed before
			// checking.
			Native("Twitter", "onLoginCanceled", "");
			Assert.Equal(new[] { "canceled" }, answers);
			// AuthorizationError on share makes the bridge log out and log in again. The two
			// twitterLogin calls counted next are the test's own login and this retry.
			Host.Server.SetReply("twitter/share", "{\"status\":\"error\",\"error\":\"AuthorizationError\",\"message\":\"expired\"}");
			Twitter.SHARE_MESSAGE = "Join me!";
			Native("Twitter", "sharePost", "");
			Assert.Equal("Join me!", Sent("twitter/share")["message"]);
			Assert.True(Host.Run(() => Calls("twitterLogin").Length == 2));
			Assert.Single(Calls("twitterLogout"));
			Host.Server.ResetReplies();
			// After the login completes, the share is sent again; the two twitter/share requests
			// and one webViewShareComplete show a single retry.
			Native("Twitter", "onLoginComplete", "");
			Assert.True(Host.Run(() => Calls("webViewShareComplete").Length == 1));
			Assert.Equal(2, Host.Methods().Count(m => m == "twitter/share"));
		} finally { Twitter.SHARE_MESSAGE = before; Reset(); }
	}

	[Fact]
	public void UnusedModelsSendTheirRequestsAndHandTheReplyOn()
	{
		Begin();
		var replies = new List<Hashtable>();
		// One callback collects the reply of all ten calls.
		var cb = new HashtableCallable(data => replies.Add(data));
		new ActivityModel().CallFacebookCreate("hi", cb);
		new ActivityModel().CallTwitterCreate("hi", cb);
		new ContactsModel().CallFriends(cb);
		new CollectionModel().CallRedeem("uc1", cb);
		new CashModel().CallFund(100, cb);
		new CashModel().CallInfo(cb);
		var twitter = new TwitterModel();
		twitter.CallConnect(cb);
		twitter.CallFriends(20, 1, cb);
		twitter.CallInvite(9, cb);
		twitter.CallDisconnect(cb);
		Assert.True(Host.Run(() => replies.Count == 10));
		// Begin cleared the requests, so the indexes below follow this call order: 1 is the
		// Twitter activity, 3 the redeem, 4 the fund and 8 the invite.
		Assert.Equal(new[] { "activity/create", "activity/create", "contacts/friends", "collection/redeem", "cash/fund", "cash/info",
			"twitter/connect", "twitter/friends", "twitter/invite", "twitter/disconnect" }, Host.Methods());
		var requests = Host.Server.Requests;
		Assert.Contains("\"platform\":\"twitter\"", requests[1].json);
		Assert.Contains("\"user_collection\":\"uc1\"", requests[3].json);
		Assert.Contains("\"amount\":100", requests[4].json);
		Assert.Contains("\"twitter_id\":9", requests[8].json);
		// The fifth reply, the one for cash/fund in call order, carries a cash of 150.
		Assert.Equal(150, Convert.ToInt32(replies[4]["cash"]));
	}
}
