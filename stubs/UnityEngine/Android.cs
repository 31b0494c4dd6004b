// Stand-in for the Android activity (com.unity3d.player.UnityPlayer.currentActivity) and
// Unity's AndroidJavaClass/AndroidJavaObject, written for this project. A plain stand-in for
// the device: it records and logs each call; billing answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }

		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T).IsAssignableFrom(typeof(AndroidJavaObject)))
				return (T)(object)new AndroidJavaObject(AndroidActivity.ClassName);
			Debug.LogWarning("AndroidJavaObject.GetStatic: " + className + "." + fieldName + " is not available here");
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			if (className == AndroidActivity.ClassName) AndroidActivity.Handle(methodName, args ?? new object[0]);
			else Debug.LogWarning("AndroidJavaObject.Call: " + className + "." + methodName + " is not available here");
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public sealed class AndroidCall
	{
		public string Method;
		public object[] Args;
		public override string ToString() { return Method + "(" + string.Join(", ", Args.Select(a => a == null ? "null" : "\"" + a + "\"")) + ")"; }
	}

	public static class AndroidActivity
	{
		internal const string ClassName = "com.unity3d.player.UnityPlayer$currentActivity";
		public const string PurchaseReceiver = "PurchaseManager";

		// Every call the game made on the activity, in order (lock the list to read it from another thread).
		public static readonly List<AndroidCall> Calls = new List<AndroidCall>();

		public static AndroidCall[] CallsNamed(string method) { lock (Calls) return Calls.Where(c => c.Method == method).ToArray(); }

		internal static void Handle(string method, object[] args)
		{
			var call = new AndroidCall { Method = method, Args = (object[])args.Clone() };
			lock (Calls) Calls.Add(call);
			Debug.Log("[Activity] " + call);
			switch (method)
			{
				case "setupBillingService":
					// Billing is available (a nonzero answer); PurchaseManager.onSetupComplete parses it as an int.
					Reply(PurchaseReceiver, "onSetupComplete", "1");
					break;
				case "purchase":
					Reply(PurchaseReceiver, "onPurchaseFailed", "purchase not paid: " + (args.Length > 0 ? args[0] : ""));
					break;
			}
		}

		// The native reply the device would send (UnitySendMessage) to the named object, on the next frame.
		public static void Reply(string objectName, string method, string arg)
		{
			Engine.Post(() =>
			{
				var go = GameObject.Find(objectName);
				if (go == null) { Debug.LogWarning("[Activity] reply " + method + ": object '" + objectName + "' not found"); return; }
				go.SendMessage(method, arg);
			});
		}

		// For tests only: answers a purchase as paid, as Google Play would ("signature|json").
		public static void AnswerPurchasePaid(string signature, string json)
		{
			Reply(PurchaseReceiver, "onPurchaseCompleted", signature + "|" + json);
		}
	}
}
