/*
 * Asks the server for the latest version and for the socket server to use, compares dotted version
 * strings, and drops PlayerPrefs master data caches when GameModels.api_version changes. Each
 * server callback lowers the loading shield before answering the caller through an ICallable.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class VersionModel : ServerModel {

	private readonly string _LATEST_API_VERSION;
	public VersionModel() {
		_LATEST_API_VERSION = "LATEST_API_VERSION";
	}

	public virtual void CallLatest(Boo.Lang.ICallable callback) {
		CallApi("version/latest", null, delegate (Hashtable data) {
			LoadingShield.Off();
			if (CheckStatus(data) == false) {
				// On error the caller gets the whole reply Hashtable instead of a version string,
				// so it must check the argument's type.
				callback.Call(new object[]{data});
				return;
			}
			var version = data["version"] as string;
			callback.Call(new object[]{version});
		});
	}
	
	public virtual void CallWhichSocketServer(Boo.Lang.ICallable callback) {
		// device
		var api_version  = GameModels.api_version;
		string dev  = null;
		RuntimePlatform platform = Application.platform;
		if (platform == RuntimePlatform.IPhonePlayer) {
			dev = "ios";
		} else if (platform == RuntimePlatform.Android) {
			dev = "android";
		} else 	if (platform == RuntimePlatform.OSXEditor) {
			dev = "ios";
		} else 	if (platform == RuntimePlatform.WindowsEditor) {
			dev = "ios";
		}
		
		CallApi("which_socket_server", new Boo.Lang.Hash() {{"platform", dev},
			{"app", api_version}
		},delegate (Hashtable data) {
			LoadingShield.Off();
			if (CheckStatus(data) == false) {
				callback.Call(new object[]{false});
				return;
			}
			string host = data["host"] as string;
			int port = Convert.ToInt32(data["port"]);
			// The callback gets true only when the host and port already match; a change stores
			// the new values on GameServer and reports false, as an error does.
			if ((GameServer.host != host) || (GameServer.port != port)) {
				GameServer.host = host;
				GameServer.port = port;
				callback.Call(new object[]{false});
			} else {
				callback.Call(new object[]{true});
			}
		});
	}


	[Serializable]
	public enum VersionStatus {
		SAME_VERSION,
		MAJOR_UPDATE,
		MINER_UPDATE,
		PATCH_UPDATE,
		INVAILED_VERSION,
		WAITING_ACCEPT
	}

	public static VersionStatus CheckVersion(string new_ver, string curr_ver) {
		// Only the part count is checked; a three-part string with a non-number part makes
		// int.Parse in CheckBiggerVersion throw.
		string[] new_version_arr = new_ver.Split('.');
		string[] curr_version_arr = curr_ver.Split('.');

		Debug.Log("new_ver:"+new_ver);
		Debug.Log("curr_ver:"+curr_ver);

		//check version
		if((new_version_arr.Length == 3) && (curr_version_arr.Length == 3)) {
			//check curr_version is bigger than new_version
			if(CheckBiggerVersion(curr_ver, new_ver)) {
				// For example, new 1.3.0 with current 1.4.0 returns WAITING_ACCEPT, while new
				// 2.0.0 with current 1.3.0 returns MAJOR_UPDATE.
				return VersionStatus.WAITING_ACCEPT;
			}
			if(new_version_arr[0] != curr_version_arr[0]) {
				return VersionStatus.MAJOR_UPDATE;//メジャーアップデート必要
			}
			if(new_version_arr[1] != curr_version_arr[1]) {
				return VersionStatus.MINER_UPDATE;//マイナーアップデート必要
			}
			if(new_version_arr[2] != curr_version_arr[2]) {
				return VersionStatus.PATCH_UPDATE;//パッチアップデート必要
			}
			return VersionStatus.SAME_VERSION;//same version
		} else {
			//version format error
			return VersionStatus.INVAILED_VERSION; //format invaild
		}
	}

	public static bool CheckBiggerVersion(string _a, string _b) {
		string[] a = _a.Split('.');
		string[] b = _b.Split('.');

		// Returns true only when a is strictly newer, comparing parts numerically from the left:
		// 1.3.1 against 1.3.0 is true, and equal versions are false.
		if(int.Parse(a[0]) > int.Parse(b[0])) return true;
		if(int.Parse(a[0]) < int.Parse(b[0])) return false;
		if(int.Parse(a[1]) > int.Parse(b[1])) return true;
		if(int.Parse(a[1]) < int.Parse(b[1])) return false;
		if(int.Parse(a[2]) > int.Parse(b[2])) return true;
		return false;
	}

	public virtual bool CheckMasterDataCache() {
		// check api_veriosn 
		string prev_api_version = PlayerPrefs.GetString(_LATEST_API_VERSION, "0.0.0");
		// A first run reads the default 0.0.0, so it also clears the cached lists and returns
		// false; a missing key only logs a warning.
		if (GameModels.api_version != prev_api_version) {
			Debug.LogWarning("ClearLocalCache update master data.");
			ClearLocalCache("decoration/list");
			ClearLocalCache("cargo/available");
			ClearLocalCache("gift/list");
			ClearLocalCache("spot/list");
			ClearLocalCache("vehicle/list");
			// update prefs
			PlayerPrefs.SetString(_LATEST_API_VERSION, GameModels.api_version);
			return false;
		} else {
			PlayerPrefs.SetString(_LATEST_API_VERSION, GameModels.api_version);
			return true;
		}
	}
}
