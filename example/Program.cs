// The start: does the host's part (what Unity and the first scene would do) and runs frames.
// Usage: dotnet run --project example -- <login> <password>
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string login = args.Length > 0 ? args[0] : "player1";
		string password = args.Length > 1 ? args[1] : "secret1";

		// A previous log-in left its login and hashed password in PlayerPrefs.
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-example-playerprefs.json");
		PlayerPrefs.DeleteAll();
		HostScenes.SignedIn(login, password);
		HostScenes.FirstScene();

		bool loaded = HostScenes.Run(() => GameModels.user.Level() > 0, 60f);
		var user = GameModels.user;
		Console.WriteLine("[example] user " + user.Name() + ": level " + user.Level() + ", coin " + user.Coin() + ", cash " + user.Cash() + ", gas " + user.Gas());
		bool onMap = loaded && HostScenes.Run(() => SceneController.currentScene == "Map" && Engine.LoadedScenes.Contains("MapScene"), 60f);
		Console.WriteLine("[example] scene " + SceneController.currentScene + "; scenes requested: " + string.Join(", ", Engine.LoadedScenes));
		return onMap ? 0 : 1;
	}
}

/// <summary>
/// What the game's scenes would hold, built by hand since the scenes are not in this build.
/// </summary>
public static class HostScenes
{
	static Animation wipeAnimation;
	static int wipeClips;

	public static void SignedIn(string login, string password)
	{
		PlayerPrefs.SetString(AuthModel.KEY_LOGIN, login);
		PlayerPrefs.SetString(AuthModel.KEY_PASSWORD, GameServer.MakeHashedPassword(login, password));
	}

	// The first scene; SceneController then asks for the wipe and login scenes.
	public static void FirstScene()
	{
		Engine.SceneBuilders["WipeScene"] = WipeScene;
		Engine.SceneBuilders["LoginScene"] = () => LoginScene(true, "LoginScene");
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		new GameObject("UIManager").AddComponent<UIManager>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("LoadingShield").AddComponent<LoadingShield>();
		new GameObject("SceneController").AddComponent<SceneController>();
	}

	public static LoginSceneController LoginScene(bool autoLogin, string name)
	{
		var scene = new GameObject(name);
		var controller = scene.AddComponent<LoginSceneController>();
		controller.autoLogin = autoLogin;
		controller.loginButton = new GameObject("LoginButton");
		controller.signupButton = new GameObject("SignupButton");
		controller.loginButton.transform.parent = scene.transform;
		controller.signupButton.transform.parent = scene.transform;
		return controller;
	}

	// A shield and the wipe, whose clips end with an event to WipeAnimeEvent.
	static void WipeScene()
	{
		var scene = new GameObject("WipeScene");
		scene.active = false;
		var shield = new GameObject("Shield");
		var wipe = new GameObject("Wipe");
		shield.transform.parent = scene.transform;
		wipe.transform.parent = scene.transform;
		wipeAnimation = wipe.AddComponent<Animation>();
		wipeClips = 0;
		wipe.AddComponent<WipeAnimeEvent>();
		var controller = scene.AddComponent<WipeController>();
		controller.shield = shield.transform;
		controller.wipe = wipe.transform;
		scene.active = true;
	}

	// Runs frames until the condition holds; the end of each wipe clip sends its animation event.
	public static bool Run(Func<bool> condition, float seconds = 20f)
	{
		return Engine.RunUntil(() => {
			while (wipeAnimation != null && wipeAnimation.played.Count > wipeClips) {
				string clip = wipeAnimation.played[wipeClips++];
				wipeAnimation.gameObject.SendMessage(clip == "WipeOnAnime" ? "OnComplete" : "OffComplete");
			}
			return condition();
		}, seconds);
	}
}
