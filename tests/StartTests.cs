// Jobs SRV-1, SRV-2, ACC-1, ACC-6: the start, and its error paths.
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the boot request chain and the login scene's answer to a refused login, a refused
/// connection and a newer version on the server.
/// </summary>
public class StartTests
{
	[Fact]
	public void StartLogsInLoadsTheDataAndEntersTheMap()
	{
		Host.Boot();
		// The boot's first twelve requests, in order; quest/active is asked twice.
		Assert.Equal(new[] { "which_socket_server", "auth/login", "version/latest", "spot/list", "init", "title/list",
			"relay/claimable", "quest/active", "quest/active", "cargo/available", "decoration/list", "quest/available" }, Host.BootRequests.Take(12));
		Assert.Equal("player1", GameModels.user.Name());
		Assert.Equal("u1001", GameModels.user.UserId());
		Assert.Equal(5, GameModels.user.Level());
		Assert.Equal(1500, GameModels.user.Coin());
		Assert.Equal(50, GameModels.user.Cash());
		Assert.Equal(40, GameModels.user.Gas());
		Assert.True(TutorialController.quest1Clear);
		Assert.Equal(new[] { "TutorialScene", "CommonGUIScene", "MapGUIScene", "MapScene" },
			Engine.LoadedScenes.SkipWhile(s => s != "TutorialScene").Take(4));
		Assert.Equal("Map", SceneController.currentScene);
	}

	[Fact]
	public void AScreensUiCamerasReplaceTheUiManagersSlotsEvenWhenItStartsBeforeTheManager()
	{
		// A scene whose camera controller comes before the UI manager's object: its Start runs first.
		var camera = Scenes.Make(null, "ScreenCamera:Camera").GetComponent<Camera>();
		// Slot 1 of the screen's cameras is the camera the manager's UIManager must hold after the
		// frame.
		var screen = Scenes.Make<UiCameraController>(null, "ScreenCameras:UiCameraController");
		screen.uiCameras = new[] { new UiCameras { index = 1, camera = camera } };
		var manager = Scenes.Make<UiCameraManager>(null, "CameraManager:UIManager:UiCameraManager");
		// All three objects become active together, so their Start calls run in the same frame, in
		// creation order.
		foreach (var go in new[] { camera.gameObject, screen.gameObject, manager.gameObject }) go.active = true;
		try {
			Engine.Frame();
			Assert.Same(camera, manager.GetComponent<UIManager>().uiCameras[1]);
		} finally {
			// Destroyed in finally so the extra camera and manager do not reach other tests.
			foreach (var go in new[] { screen.gameObject, manager.gameObject, camera.gameObject }) Host.Destroy(go);
		}
	}

	[Fact]
	public void RefusedLoginPutsTheButtonsBack()
	{
		Host.Start();
		// Stored credentials with a wrong password, so the scene logs in by itself and the server
		// refuses it.
		HostScenes.SignedIn("player1", "wrong");
		Host.Server.SetReply("auth/login", "{\"status\":\"error\",\"error\":\"LoginFailed\"}");
		var said = new System.Collections.Generic.List<string>();
		// Server log lines are added under a lock, the same lock the assertion below reads them
		// under.
		Host.Server.Log = line => { lock (said) said.Add(line); };
		Host.Server.Verbose = true;
		var login = HostScenes.LoginScene(true, "TestLoginScene");
		try {
			// Waits for the buttons to hide while the login runs; the result is not asserted,
			// since the hide may already be over.
			Host.Run(() => !login.loginButton.active);
			Assert.True(Host.Run(() => login.loginButton.active && login.signupButton.active));
			Assert.Equal("auth/login", Host.Methods().Last());
			// The connection takes the newest TLS both sides have, not TLS 1.0.
			lock (said) Assert.Matches(@"client connected \(Tls1[23]\)", string.Join("\n", said));
		} finally {
			Host.Server.Verbose = false;
			Host.Server.Log = line => { };
			Host.Server.ResetReplies();
			Host.Destroy(login.gameObject);
		}
	}

	[Fact]
	public void FailedConnectionOpensTheServerErrorAlert()
	{
		Host.Start();
		// Every connection is refused, so the scene opens a ServerError alert carrying W94 in the
		// user's language.
		Host.Server.Refuse = true;
		var login = HostScenes.LoginScene(true, "TestLoginScene");
		try {
			Assert.True(Host.Run(() => Host.TopAlert() != null));
			Hashtable alert = Host.TopAlert();
			Assert.Equal("ServerError", alert["type"]);
			Assert.Equal(WordManager.W94[GameModels.user.Language()], ((Hashtable)alert["data"])["message"]);
		} finally {
			Host.Server.Refuse = false;
			AlertController.GetInstance().CloseAllAlert();
			Host.Destroy(login.gameObject);
		}
	}

	[Fact]
	public void NewMajorVersionOpensTheUpdateAlertWithTheStoreUrl()
	{
		Host.Start();
		HostScenes.SignedIn("player1", "secret1");
		// A version of two parts is no valid version either: it asks for the update too.
		foreach (var version in new[] { "2.0.0", "2.0" }) {
			Host.Server.SetReply("version/latest", "{\"status\":\"ok\",\"version\":\"" + version + "\"}");
			var login = HostScenes.LoginScene(true, "TestLoginScene");
			try {
				Assert.True(Host.Run(() => Host.TopAlert() != null), version);
				var data = (Hashtable)Host.TopAlert()["data"];
				Assert.Equal(LoginSceneController.ANDROID_URL, data["url"]);
				// The newer version stops the chain before spot/list is asked.
				Assert.NotEqual("spot/list", Host.Methods().Last());
				// Ok on the update alert opens the store URL.
				AlertController.GetInstance().OkButtonTap();
				Assert.Contains(LoginSceneController.ANDROID_URL, Engine.OpenedUrls);
			} finally {
				// Replies, alerts and the scene are cleared for each version, so the second one
				// starts a fresh login.
				Host.Server.ResetReplies();
				AlertController.GetInstance().CloseAllAlert();
				Host.Destroy(login.gameObject);
			}
		}
	}
}
