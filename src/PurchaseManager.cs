/*
 * Drives in-app purchases on Android by calling the current activity's setupBillingService,
 * purchase, confirmPurchase and failPurchase methods, and receives results as calls to this
 * component's instance methods. Setup's outcome reaches the caller through the single
 * setupCallback slot, and isSetup turns true only on success. A completed purchase is sent to the
 * game server for checking. Only on an ok status is each ordered product turned into a
 * purchaseCompleted event carrying a cash amount.
 */
using UnityEngine;
using System;
using System.Collections;

public class PurchaseManager : MonoBehaviour {
	
	public delegate void Callback(string error, object data);
	
	public static readonly string PRODUCT_CASH10 = "cash10";
	public static readonly string PRODUCT_CASH40 = "cash40";
	public static readonly string PRODUCT_CASH90 = "cash90";
	
	private static Callback setupCallback;
	/// <summary>
	/// The field initializer creates this object before the static constructor adds the component,
	/// so the receiving object exists as soon as the class is touched.
	/// </summary>
	private static GameObject go = new GameObject("PurchaseManager");
	
	static PurchaseManager() {
		go.AddComponent("PurchaseManager");
	}
	
	public static bool isAndroid() {
		return true;
	}
	
	public static bool isiOS() {
		return false;
	}
	
	public static bool isEditor() {
		return false;
	}
	
	public static bool isWebPlayer() {
		return false;
	}
	
	public static void buy(string productId) {
		if (Application.isEditor) {
			Debug.Log("PurchaseManager.buy() is disabled inside Unity Editor");
			return;
		}
		
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				string[] o = new string[] {productId};
				activity.Call("purchase", o);
    		}
		}
	}
	
	/// <summary>
	/// transactionId is not passed on; the Java method is called with no arguments.
	/// </summary>
	public static void failPurchase(string transactionId) {
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				activity.Call("failPurchase");
    		}
		}
	}
	
	public static void confirmPurchase(string transactionId) {
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				string[] o = new string[] {transactionId};
				activity.Call("confirmPurchase", o);
    		}
		}
	}
	
	public void onSetupComplete(string retvalString) {
		// Convert.ToInt32 throws on a non-numeric string. A value of 0 means products could not be
		// loaded; any other value marks setup as done.
		var retval = Convert.ToInt32(retvalString);
		
		if (setupCallback != null) {
			if (retval == 0) {
				setupCallback("Can't load products. Please try again later.", null);
			} else {
				isSetup = true;
				setupCallback(null, null);
			}
			setupCallback = null;
		}
	}
	
	public void onSetupFailed(string reason) {
		if (setupCallback != null) {
			setupCallback(reason, null);
			setupCallback = null;
		}
	}
	
	public void onPurchaseCompleted(string result) {
		// Expects the signature before the first '|' and the JSON after it. A string without '|'
		// throws IndexOutOfRangeException at parts[1].
		var parts = result.Split(new char[] {'|'});
		string signature = parts[0];
		string json = parts[1];
		
		var data = new Hashtable();
		data.Add("json", json);
		data.Add("sig", signature);
		var callback = new GameServer.MyDelegateMethod(delegate(Hashtable data2) {
			if ((string)data2["status"] != "ok") {
				failPurchase(null);
			} else {
				dispatchPurchaseCompleted(json);
			}
		});
		GameServer.CallApi("company/purchase/android", data, callback);
	}
	
	private void dispatchPurchaseCompleted(string json) {
		var response = (Hashtable)JSON.JsonDecode(json);
		var orders = (ArrayList)response["orders"];
		
		// Dispatches one event per order, so two orders in one result dispatch two cash amounts.
		foreach (Hashtable order in orders) {
			var productId = (string)order["productId"];
			var cash = cashFromProductId(productId);
			EventDispatcher.dispatchEvent<int>("purchaseCompleted", cash);
		}
	}
	
	private int cashFromProductId(string productId) {
		// Splitting on "cash" leaves the number as the second part: "cash40" gives ["", "40"] and
		// so 40. An id without "cash" throws.
		var productIdParts = productId.Split(new string[] {"cash"}, StringSplitOptions.None);
		return Convert.ToInt32(productIdParts[1]);
	}
	
	public void onPurchaseRestored(string result) {
		Debug.Log("PM.onPurchaseRestored");
	}
	
	public void onPurchaseFailed(string result) {
		Debug.Log("PM.onPurchaseFailed");
	}
	
	
	private static bool isSetup;
	
	public static void setup() {
		setup(null);
	}
	
	public static void setup(Callback callback) {
		if (Application.isEditor) {
			Debug.Log("PurchaseManager.setup() is disabled inside Unity Editor");
			return;
		}
		
		// Once setup has succeeded, later calls answer at once. In the Editor the callback is
		// never called.
		if (isSetup) {
			if (callback != null) callback(null, null);
			return;
		}
		
		// Replaces any callback still waiting from an earlier setup call.
		setupCallback = callback;
		using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    using (var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
		    {
				activity.Call("setupBillingService");
    		}
		}
	}
}
