// The host's part for the tests: the server stand-in, the scenes as example/ builds them, and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
	public static GameServerStandIn.Server Server;
	public static List<string> BootRequests;

	public static void Start()
	{
		if (Server != null) return;
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json");
		PlayerPrefs.DeleteAll();
		// A free port of this machine, so that test runs side by side don't meet.
		Server = new GameServerStandIn.Server(0);
		Server.Log = line => { };
		Server.Start();
		GameServer.port = Server.Port;
	}

	public static bool Run(Func<bool> condition, float seconds = 20f)
	{
		return HostScenes.Run(condition, seconds);
	}

	public static string[] Methods()
	{
		return Server.Requests.Select(r => r.method).ToArray();
	}

	// The start, once: log-in, the data chain and the move to the map.
	public static void Boot()
	{
		Start();
		// Booted: an earlier test's reply still in flight must not land in this one.
		if (BootRequests != null) { Settle(); return; }
		Server.ClearRequests();
		HostScenes.SignedIn("player1", "secret1");
		// The common GUI scene, loaded on entering the map, stays for the session.
		Engine.SceneBuilders["CommonGUIScene"] = () => new GameObject("CommonGUIScene").AddComponent<CommonGUIController>();
		HostScenes.FirstScene();
		Assert.True(Run(() => SceneController.currentScene == "Map" && Engine.LoadedScenes.Contains("MapScene"), 60f));
		BootRequests = Methods().ToList();
	}

	// Frames until no request sent with a callback still waits for its reply (none in flight).
	public static bool Settle(float seconds = 10f)
	{
		const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
		return Run(() => {
			var worker = typeof(GameServer).GetField("headWorker", hidden).GetValue(null);
			return worker == null || ((IDictionary)worker.GetType().GetField("callbacks", hidden).GetValue(worker)).Count == 0;
		}, seconds);
	}

	public static Hashtable TopAlert()
	{
		var alerts = AlertController.GetInstance().alerts;
		return alerts.Count > 0 ? alerts[alerts.Count - 1] : null;
	}

	public static void Destroy(UnityEngine.Object obj)
	{
		UnityEngine.Object.Destroy(obj);
		Engine.Frame();
	}
}
