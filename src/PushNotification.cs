/*
 * Registers the device's push token with the game server once the token has arrived and the player
 * has logged in. Whichever of onToken or onLoginSuccess comes second triggers the send.
 */
using UnityEngine;
using System.Collections;

public class PushNotification : MonoBehaviour {
	
	public static readonly string SAVED_TOKEN_KEY = "PushNotification/token";
	
	private static GameObject go;
	
	public static string token;
	
	public static bool loginSuccess;
	
	static PushNotification() {
		if (go != null) return;
		go = new GameObject("PushNotification");
		go.AddComponent("PushNotification");
	}
	
	public static void init() {
		
	}
	
	
	public void onToken(string token) {
		Debug.Log("[PushNotification] onToken: " + token);
		PushNotification.token = token;
		sendTokenAfterSuccessfulLogin();
	}
	
	
	public static void onLoginSuccess() {
		loginSuccess = true;
		sendTokenAfterSuccessfulLogin();
	}
	
	
	public static void sendTokenAfterSuccessfulLogin() {
		if (token == null || !loginSuccess) {
			return;
		}
		
		// PlayerPrefs remembers the last token the server accepted, so an unchanged token is not
		// sent again.
		var prevToken = PlayerPrefs.GetString(SAVED_TOKEN_KEY);
		
		if (prevToken == token) {
			// We already sent this token.
			return;
		}
		
		// The key is dropped before the request, so a failed send leaves no saved token and the
		// next trigger tries again.
		PlayerPrefs.DeleteKey(SAVED_TOKEN_KEY);
		
		var data = new Hashtable();
		
		data.Add("device_type", "android");
		data.Add("token", token);
		
		var callback = new GameServer.MyDelegateMethod(delegate(Hashtable response) {
			if ((string)response["status"] == "ok") {
				Debug.Log("[PushNotification] token successfully sent to server: " + token);
				PlayerPrefs.SetString(SAVED_TOKEN_KEY, token);
			} else {
				Debug.Log("[PushNotification] could not send token to server: " + token + ", response: " + response.ToString());
			}
		});
		
		GameServer.CallApi("user/register_device_token_for_push_notification", data, callback);
	}
}
