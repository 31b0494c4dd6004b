// Stand-in for Unity's UnityEngine (PlayerPrefs, kept in a JSON file), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static string filePath;
		static Dictionary<string, object> values;

		// Host-settable; default: $UNITY_PLAYERPREFS, else a file in the temp directory.
		public static string FilePath
		{
			get
			{
				lock (gate)
				{
					if (filePath == null)
					{
						var env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
						filePath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity_playerprefs.json") : env;
					}
					return filePath;
				}
			}
			// Unity's PlayerPrefs has no such property; here setting it, even to the path it
			// already holds, drops the cached values so the next call rereads the file.
			set { lock (gate) { filePath = value; values = null; } }
		}

		static Dictionary<string, object> Values()
		{
			if (values != null) return values;
			values = new Dictionary<string, object>();
			var path = FilePath;
			try
			{
				if (File.Exists(path))
				{
					using var doc = JsonDocument.Parse(File.ReadAllText(path));
					foreach (var p in doc.RootElement.EnumerateObject())
					{
						if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
						else if (p.Value.ValueKind == JsonValueKind.Number)
							values[p.Name] = p.Value.TryGetInt32(out var i) ? i : (int)p.Value.GetDouble();
					}
				}
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message); }
			return values;
		}

		static void Save(Dictionary<string, object> v)
		{
			var path = FilePath;
			try
			{
				var dir = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
				using var ms = new MemoryStream();
				using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
				{
					w.WriteStartObject();
					foreach (var kv in v)
					{
						if (kv.Value is int i) w.WriteNumber(kv.Key, i);
						else w.WriteString(kv.Key, (string)kv.Value);
					}
					w.WriteEndObject();
				}
				File.WriteAllBytes(path, ms.ToArray());
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + path + ": " + e.Message); }
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			lock (gate) return key != null && Values().TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			lock (gate) return key != null && Values().TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		}
		public static bool HasKey(string key) { lock (gate) return key != null && Values().ContainsKey(key); }
		/// <summary>
		/// Unity keeps set values in memory until Save or quit; here each Set, each successful
		/// DeleteKey and DeleteAll rewrites the whole file at once.
		/// </summary>
		public static void SetInt(string key, int value) { lock (gate) { var v = Values(); v[key] = value; Save(v); } }
		public static void SetString(string key, string value) { lock (gate) { var v = Values(); v[key] = value ?? ""; Save(v); } }
		public static void DeleteKey(string key) { lock (gate) { var v = Values(); if (key != null && v.Remove(key)) Save(v); } }
		public static void DeleteAll() { lock (gate) { var v = Values(); v.Clear(); Save(v); } }
		public static void Save() { lock (gate) Save(Values()); }
	}
}
