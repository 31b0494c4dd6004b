// Jobs ACC-2 … ACC-5: the log-in scene's panels (log-in, sign-up, password reset, terms), and their error paths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class AccountTests
{
	// What the log-in scene holds, connected by the "Server INIT" button with no stored log-in (the
	// log-in and sign-up buttons shown). Dispose puts back PlayerPrefs (stored log-in, master-data
	// caches, news) and what a log-in's data chain replaces in the user model.
	sealed class LoginScreen : IDisposable
	{
		/// <summary>
		/// The full text of the PlayerPrefs file, read once Save has written it. Dispose writes it
		/// back whole, so every key a test changes or deletes is restored, not just the stored
		/// log-in.
		/// </summary>
		readonly string savedPrefs;
		/// <summary>
		/// Field initializers run before the constructor body, so these values are read before
		/// Host.Start.
		/// </summary>
		readonly string savedName = GameModels.user.Name();
		readonly List<UpdateModel.BaseUpdate> savedNews = GameModels.user.Notifications();
		/// <summary>
		/// Copied into an array so that clearing and refilling the live dictionary in Dispose
		/// cannot alter the snapshot.
		/// </summary>
		readonly KeyValuePair<string, ShippingModel.Shipping>[] savedShippings = GameModels.user.Shippings().ToArray();
		public LoginSceneController scene;
		public UIPanelManager top, panels;
		public LoginPanelController login;
		public SignupPanelController signup;
		LoadingShield shield;

		public LoginScreen()
		{
			Host.Start();
			// Reads LoadingShield's private static instance by reflection; Unity's bool conversion
			// treats a missing or destroyed one as false. A shield is made only in that case, so
			// Dispose destroys only the one made here.
			if (!(typeof(LoadingShield).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as LoadingShield))
				shield = new GameObject("LoadingShield").AddComponent<LoadingShield>();
			// Saving first writes the cached values to the file, so the read below sees the
			// current state.
			PlayerPrefs.Save();
			savedPrefs = File.ReadAllText(PlayerPrefs.FilePath);
			// With no stored log-in, the scene shows the log-in and sign-up buttons instead of
			// logging in by itself.
			PlayerPrefs.DeleteKey(AuthModel.KEY_LOGIN);
			scene = HostScenes.LoginScene(false, "TestLoginScene");
			top = PanelManager("TopPanelManager", "TopPanel");
			panels = PanelManager("LoginPanelManager", "login_panel", "signup_panel", "reset_complete_panel");
			login = panels.transform.Find("login_panel").gameObject.AddComponent<LoginPanelController>();
			login.gameName = Field(login, "gameName");
			login.password = Field(login, "password");
			login.email = Field(login, "email");
			login.loginSceneController = scene;
			login.topPanelManager = top;
			login.loginPanelManager = panels;
			signup = panels.transform.Find("signup_panel").gameObject.AddComponent<SignupPanelController>();
			signup.gameName = Field(signup, "gameName");
			signup.password = Field(signup, "password");
			signup.email = Field(signup, "email");
			signup.loginSceneController = scene;
			signup.topPanelManager = top;
			signup.openingAnimationPrefab = Resources.CreatePrefab("Opening").AddComponent<OpeningController>();
			Host.Server.ClearRequests();
			Engine.QueueClick("Server INIT");
			// Connected and which_socket_server answered: nothing of the connection is left in flight.
			Assert.True(Host.Run(() => Stage == 1 && Host.Methods().Contains("which_socket_server")) && Host.Settle());
			// Cleared again after connecting, so Host.Methods and Sent in each test see only that
			// test's requests. For example, the refused log-in test expects exactly auth/login.
			Host.Server.ClearRequests();
		}

		/// <summary>
		/// The panels exist as children before the UIPanelManager component is added.
		/// </summary>
		UIPanelManager PanelManager(string name, params string[] panelNames)
		{
			var manager = new GameObject(name);
			manager.transform.parent = scene.transform;
			foreach (var p in panelNames) Child(manager, p).AddComponent<UIPanel>();
			return manager.AddComponent<UIPanelManager>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		// A text field with its placeholder and error texts.
		static UITextField Field(Component panel, string name)
		{
			var go = Child(panel.gameObject, name);
			var field = go.AddComponent<UITextField>();
			var util = go.AddComponent<TextFieldUtil>();
			util.defaultText = Child(go, "default").AddComponent<SpriteText>();
			util.errorText = Child(go, "error").AddComponent<SpriteText>();
			return field;
		}

		// The GUI stage: 1 once connected, 2 when "Start Game" is drawn.
		public int Stage => (int)typeof(LoginSceneController).GetField("isReady", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene);

		/// <summary>
		/// Disposal order matters: settle and drop reply overrides first, then destroy the scene,
		/// and only then restore prefs and the user model.
		/// </summary>
		public void Dispose()
		{
			// No reply of this test may reach the next one (or a closure of this destroyed scene).
			Host.Settle();
			Host.Server.ResetReplies();
			Host.Destroy(scene.gameObject);
			if (shield != null) Host.Destroy(shield.gameObject);
			// Writing the file alone leaves the stale cache in place. Reassigning FilePath to
			// itself drops that cache, so the next PlayerPrefs call reloads the restored file.
			File.WriteAllText(PlayerPrefs.FilePath, savedPrefs);
			PlayerPrefs.FilePath = PlayerPrefs.FilePath;
			GameModels.user.Name(savedName);
			GameModels.user.Notifications(savedNews);
			// The dictionary is refilled in place rather than replaced, so code holding the live
			// Shippings dictionary sees the restored entries.
			GameModels.user.Shippings().Clear();
			foreach (var kv in savedShippings) GameModels.user.Shippings().Add(kv.Key, kv.Value);
		}
	}

	/// <summary>
	/// Sets the text directly; no tap or commit is simulated.
	/// </summary>
	static void Type(UITextField field, string text) { field.Text = text; }

	/// <summary>
	/// Returns null while the error text object is inactive. That makes Error(f) != null a wait
	/// condition for a message being shown.
	/// </summary>
	static string Error(UITextField field)
	{
		var error = field.GetComponent<TextFieldUtil>().errorText;
		return error.gameObject.active ? error.Text : null;
	}

	static Hashtable Sent(string method)
	{
		// No matching request gives the default entry, whose method is null, so the result is null
		// rather than a decoded body.
		var r = Host.Server.Requests.LastOrDefault(q => q.method == method);
		return r.method == null ? null : (Hashtable)JSON.JsonDecode(r.json);
	}

	[Fact]
	public void LoginSendsTheHashedPasswordAndGoesOnWithTheDataChain()
	{
		using var s = new LoginScreen();
		Type(s.login.gameName, "player1");
		Type(s.login.password, "secret1");
		s.login.OnOkButtonClick();
		Assert.True(Host.Run(() => s.Stage == 2));
		Hashtable sent = Sent("auth/login");
		Assert.Equal("player1", sent["login"]);
		// The password is sent as Base64 of SHA-512 over password then login, here over the UTF-8
		// bytes of "secret1player1".
		Assert.Equal(Convert.ToBase64String(SHA512.HashData(Encoding.UTF8.GetBytes("secret1player1"))), sent["password"]);
		// Only the first two methods are fixed in order. The init call comes later in the chain.
		Assert.Equal(new[] { "auth/login", "version/latest" }, Host.Methods().Take(2));
		Assert.Contains("init", Host.Methods());
		Assert.Equal("TopPanel", s.top.CurrentPanelName);
		Assert.False(s.scene.loginButton.active || s.scene.signupButton.active);
		Assert.Equal("u1001", GameModels.user.UserId());
	}

	[Fact]
	public void RefusedLoginShowsTheMismatchUnderBothFields()
	{
		using var s = new LoginScreen();
		// Overrides the fake server's auth/login reply; ResetReplies in Dispose undoes it.
		Host.Server.SetReply("auth/login", "{\"status\":\"error\",\"error\":\"LoginFailed\"}");
		Type(s.login.gameName, "player1");
		Type(s.login.password, "wrong1");
		s.login.OnOkButtonClick();
		Assert.True(Host.Run(() => Error(s.login.password) != null));
		Assert.Equal("Nickname or password mismatch", Error(s.login.gameName));
		Assert.Equal("Nickname or password mismatch", Error(s.login.password));
		// The refusal stops the chain: nothing after auth/login is sent, and the top panel is
		// never brought in.
		Assert.Equal(new[] { "auth/login" }, Host.Methods());
		Assert.Null(s.top.CurrentPanelName);
	}

	[Fact]
	public void SignupRegistersLogsInAndTheOpeningsTapGoesOnWithTheDataChain()
	{
		using var s = new LoginScreen();
		Type(s.signup.gameName, "newcomer");
		Type(s.signup.password, "secret9");
		Type(s.signup.email, "new@example.com");
		s.signup.OnOkButtonClick();
		// The opening is instantiated under the sign-up panel only after register and log-in have
		// both been answered.
		Assert.True(Host.Run(() => s.signup.GetComponentInChildren<OpeningController>() != null));
		Hashtable sent = Sent("user/register");
		Assert.Equal("newcomer", sent["login"]);
		// Compared with GameServer.MakeHashedPassword rather than a literal hash, so both forms
		// must agree.
		Assert.Equal(GameServer.MakeHashedPassword("newcomer", "secret9"), sent["password"]);
		Assert.Equal("new@example.com", sent["email"]);
		Assert.Equal(new[] { "user/register", "auth/login" }, Host.Methods());
		Assert.Equal("newcomer", Sent("auth/login")["login"]);
		Assert.Equal("TopPanel", s.top.CurrentPanelName);
		// Input stays locked while the opening plays, until the tap below.
		Assert.True(UIManager.instance.InputLocked);

		// The opening's animation event at its end, then the player's tap anywhere.
		var opening = s.signup.GetComponentInChildren<OpeningController>();
		opening.SendMessage("OnAnimationFinish");
		Engine.QueueClick(string.Empty);
		Assert.True(Host.Run(() => s.Stage == 2));
		Assert.False(UIManager.instance.InputLocked);
		// Unity's overloaded equality makes a destroyed opening compare equal to null.
		Assert.True(opening == null);
		// The data chain runs only after the tap: version/latest comes third, after register and
		// log-in.
		Assert.Equal("version/latest", Host.Methods()[2]);
		Assert.Contains("init", Host.Methods());
	}

	[Fact]
	public void SignupFieldChecksShowTheirMessagesAndSendNothing()
	{
		using var s = new LoginScreen();
		Type(s.signup.gameName, "abc");
		Type(s.signup.password, "12345");
		Type(s.signup.email, "not-an-address");
		s.signup.OnOkButtonClick();
		// The condition never holds, so the host runs for the whole 0.5 limit. Any request the
		// click might start would have been sent by then.
		Host.Run(() => false, 0.5f);
		// "abc" has 3 characters, outside 5 to 12; "12345" has 5, under 6; and the address lacks
		// an @. All three messages show at once.
		Assert.Equal("5-12 characters", Error(s.signup.gameName));
		Assert.Equal("6+ characters", Error(s.signup.password));
		Assert.Equal("Invalid email address", Error(s.signup.email));
		Assert.Empty(Host.Server.Requests);
	}

	[Fact]
	public void FieldsWithoutTheirPlaceholderOrErrorTextStillCheckAndFocus()
	{
		using var s = new LoginScreen();
		// As a scene whose password field has no placeholder text and whose email field has no error text.
		s.signup.password.GetComponent<TextFieldUtil>().defaultText = null;
		s.signup.email.GetComponent<TextFieldUtil>().errorText = null;
		Type(s.signup.gameName, "newcomer");
		Type(s.signup.password, "12345");
		s.signup.OnOkButtonClick();
		// This is checked straight after the click, with no frames run, so the field checks happen
		// synchronously.
		Assert.Equal("6+ characters", Error(s.signup.password));
		// The email field was never typed into and now has no error text. Tap and Commit must not
		// fail, and the empty field shows its placeholder again.
		s.signup.email.Tap();
		s.signup.email.Commit();
		Assert.True(s.signup.email.GetComponent<TextFieldUtil>().defaultText.gameObject.active);
		Assert.Empty(Host.Server.Requests);
	}

	[Fact]
	public void SignupRefusedByTheServerShowsTheMessageOfEachErrorCode()
	{
		using var s = new LoginScreen();
		// Each row gives a server error code, the field whose error text must show, and the
		// expected message. Banned shows the server's own message under the password field.
		foreach (var (code, field, message) in new[] {
			("LoginIsTaken", s.signup.gameName, "Nickname already exists"),
			("LoginNameIsTaken", s.signup.gameName, "User has already been registered"),
			("EmailIsAlreadyUsed", s.signup.email, "Email already registered"),
			("Banned", s.signup.password, "You can't register now") }) {
			// Errors are hidden at the start of each round, so the wait below can only be met by
			// this round's message.
			foreach (var f in new[] { s.signup.gameName, s.signup.password, s.signup.email }) f.GetComponent<TextFieldUtil>().HideError();
			Host.Server.SetReply("user/register", "{\"status\":\"error\",\"error\":\"" + code + "\",\"message\":\"You can't register now\"}");
			Type(s.signup.gameName, "newcomer");
			Type(s.signup.password, "secret9");
			Type(s.signup.email, "new@example.com");
			s.signup.OnOkButtonClick();
			Assert.True(Host.Run(() => Error(field) != null), code);
			Assert.Equal(message, Error(field));
		}
		// These were hidden at the start of the Banned round, so the Banned reply also puts the
		// server's message under the nickname and email fields.
		Assert.Equal("You can't register now", Error(s.signup.gameName));
		Assert.Equal("You can't register now", Error(s.signup.email));
		// A refused registration never goes on to log in.
		Assert.DoesNotContain("auth/login", Host.Methods());
	}

	[Fact]
	public void ResetPasswordSendsTheAddressAndBringsInTheCompletionPanel()
	{
		using var s = new LoginScreen();
		Type(s.login.email, "player1@example.com");
		// The reset flow reads the log-in panel's email field.
		s.login.OnForgotOkButtonClick();
		Assert.True(Host.Run(() => s.panels.CurrentPanelName == "reset_complete_panel"));
		Assert.Equal("player1@example.com", Sent("user/reset_password")["email"]);
	}

	[Fact]
	public void ResetPasswordRefusesABadAddressAndShowsAnUnregisteredOne()
	{
		using var s = new LoginScreen();
		Type(s.login.email, "player1-at-example");
		s.login.OnForgotOkButtonClick();
		// The address is refused locally and synchronously; no request is made.
		Assert.Equal("Invalid email address", Error(s.login.email));
		Assert.Empty(Host.Server.Requests);

		Host.Server.SetReply("user/reset_password", "{\"status\":\"error\",\"error\":\"NotFound\"}");
		Type(s.login.email, "nobody@example.com");
		s.login.OnForgotOkButtonClick();
		Assert.True(Host.Run(() => Error(s.login.email) == "E-mail not registered"));
		// An unregistered address keeps the completion panel from coming in.
		Assert.Null(s.panels.CurrentPanelName);
	}

	[Fact]
	public void TermsAndPrivacyLinksOpenTheWebView()
	{
		using var s = new LoginScreen();
		// Calls are counted from here, so calls from earlier tests in the same run are skipped.
		int before = AndroidActivity.CallsNamed("webViewGet").Length;
		s.signup.OnTermsOfServiceButtonClick();
		s.signup.OnPrivacyPolicyButtonClick();
		var calls = AndroidActivity.CallsNamed("webViewGet").Skip(before).ToArray();
		Assert.Equal(new object[] { "http://game-site.example/terms/", "Terms of Service" }, calls[0].Args);
		Assert.Equal(new object[] { "http://game-site.example/privacy/", "Privacy Policy" }, calls[1].Args);
		// Plays the Android side's reply. The scene logs the close message, and no server request
		// follows.
		AndroidActivity.Reply("WebView", "onMessage", "close");
		Assert.True(Host.Run(() => Engine.LogLines.Contains("[Log] WebView closed with message: close")));
		Assert.Empty(Host.Server.Requests);
	}
}
