/*
 * Adds server calls with two caches to the observable model base. CallApi raises the loading
 * shield and hands the request to the game server; the subclass callbacks lower it. CallCacheOrApi
 * keeps replies per url in memory for this instance, while CallLocalOrApi keeps them as JSON in
 * PlayerPrefs across runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class ServerModel : ModelBase {
	public ServerModel() {
	}
	
	virtual protected void CallApi(string url, Hashtable param, GameServer.MyDelegateMethod func) {
		LoadingShield.On ();
		GameServer.CallApi(url, param, func);
		url = null;param = null;func = null;
		System.GC.Collect();
	}

	virtual protected void CallCacheOrApi(string url, Hashtable param, GameServer.MyDelegateMethod func) {
		CallCacheOrApi(url, param, func, false);
	}

	virtual protected void CallCacheOrApi(string url, Hashtable param, GameServer.MyDelegateMethod func, bool clear_cache) {
		// The cache dictionary is created on first use; ClearCache and ClearAllCache treat a null
		// dictionary as empty.
		if (api_cache == null) api_cache = new Dictionary<string, List<CacheData>>();
		Hashtable sv_data	= GetCache(url, param);
		if(sv_data != null) {
			// With clear_cache, a hit drops every entry for the url and the reply is fetched
			// again; without a hit, the flag has no effect.
			if(clear_cache) api_cache.Remove(url);
			else {
				func(sv_data);
				return ;
			}
		} 
		if (!api_cache.ContainsKey(url)) {
			api_cache[url] = new List<CacheData>();
		}
		// Only an ok reply is cached, so a failed one is asked of the server again on the next call.
		CallApi(url, param, delegate(Hashtable data) {
			List<CacheData> list = api_cache[url];
			CacheData cache = new CacheData();
			cache.param = (param == null) ? null : param;
			cache.data = data;
			if (CheckStatus(data)) list.Add(cache);
			func(data);
		});
	}

	public static void ClearLocalCache(string url) {
		if(PlayerPrefs.HasKey(url)) PlayerPrefs.DeleteKey(url);
		else Debug.LogWarning("don't have such key : " + url);
	}

	virtual protected void CallLocalOrApi(string url, Hashtable param, GameServer.MyDelegateMethod func, bool clear_cache) {
		string json;
		
		if(clear_cache) ClearLocalCache(url);
		
		json = PlayerPrefs.GetString(url);
		// GetString returns an empty string for an absent key, so that case goes to the server.
		if(json != string.Empty) {
			Debug.LogWarning("use cache -" + url + "- :");
			Debug.LogWarning("json:" + json);
			Hashtable hash = JSON.JsonDecode(json) as Hashtable;
			func(hash);
		} else {
			CallApi(url, param, delegate(Hashtable data) {
				if(CheckStatus(data)) {
					json = JSON.JsonEncode(data);
					PlayerPrefs.SetString(url, json);
					Debug.LogWarning("Saving local");
				} else Debug.LogWarning("error don't save local cache");
				func(data);
			});
		}
	}

	virtual protected Hashtable GetCache(string url, Hashtable param) {
		if (api_cache.ContainsKey(url)) {
			List<CacheData> list = api_cache[url];
			for (int i=0; i<list.Count; i++) {
				CacheData cache = list[i];
				// A null param matches the first entry for the url; otherwise == compares
				// Hashtable references, so only the same instance that was used when caching gives
				// a hit.
				if (param == null || param == cache.param) {
					return cache.data;
				}
			}
		} 
		return null;
	}

	virtual public bool ClearCache(string url) {
		return api_cache != null && api_cache.Remove(url);
	}

	virtual public void ClearAllCache() {
		if (api_cache != null) api_cache.Clear();
	}

	
	public static bool CheckStatus(Hashtable data) {
		string status = JSonUtil.GetValue<string>(data, "status");
		if(status == "ok") return true;
		else {
			Debug.LogWarning("status error : " + data["message"]);
			return false;
		}
	}
	
	protected Dictionary<string, List<CacheData>> api_cache;

	[Serializable]
	public class CacheData {
		public Hashtable param;
		public Hashtable data;
	}
}
