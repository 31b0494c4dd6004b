// Stand-in for Unity's UnityEngine (Application, Debug, Time, Screen), written for this project.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static volatile LogCallback logCallback;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get; set; }
		public static bool runInBackground { get; set; }

		public static void LoadLevel(string name) { Load(name); }
		public static void LoadLevelAdditive(string name) { Load(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name); }

		internal static void Load(string name)
		{
			lock (Engine.LoadedScenes) Engine.LoadedScenes.Add(name);
			if (name != null && Engine.SceneBuilders.TryGetValue(name, out var build) && build != null)
			{
				Debug.Log("Loading scene '" + name + "'");
				try { build(); } catch (Exception e) { Engine.LogException(e); }
			}
			else Debug.Log("Scene '" + name + "' is not in this build");
		}

		public static void OpenURL(string url)
		{
			lock (Engine.OpenedUrls) Engine.OpenedUrls.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename + " (no renderer, nothing written)"); }

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		internal static void Feed(string condition, string stackTrace, LogType type)
		{
			var cb = logCallback;
			if (cb == null) return;
			try { cb(condition, stackTrace, type); } catch (Exception e) { Console.WriteLine("[Error] log callback threw: " + e); }
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogError(object message)
		{
			if (message is Exception e) Write(LogType.Error, e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "", true);
			else Write(LogType.Error, Text(message), new StackTrace(1, false).ToString());
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		internal static void Write(LogType type, string message, string stackTrace, bool printStack = false)
		{
			string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
			string line = prefix + message;
			lock (Engine.LogLines) Engine.LogLines.Add(line);
			Console.WriteLine(printStack && stackTrace.Length > 0 ? line + Environment.NewLine + stackTrace : line);
			Application.Feed(message, stackTrace, type);
		}
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static double simTime;
		public static float time { get { return (float)simTime; } }
		public static float deltaTime { get; set; } = 1f / 30f;
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get { return 1f; } }
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
	}
}
