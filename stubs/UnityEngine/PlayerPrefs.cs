// Stand-in for Unity's UnityEngine.PlayerPrefs: typed key/value store, in memory or saved to a text file (one "type<TAB>key<TAB>value" line each, URL-escaped).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string path;
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		// Null keeps everything in memory. Setting a path loads that file when it exists; every change is written to it.
		public static string filePath
		{
			get { return path; }
			set
			{
				path = value;
				if (path == null || !File.Exists(path)) return;
				values.Clear();
				foreach (string line in File.ReadAllLines(path))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string v = Uri.UnescapeDataString(p[2]);
					values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, inv) : p[0] == "f" ? float.Parse(v, inv) : (object)v;
				}
			}
		}

		public static void Save()
		{
			if (path == null) return;
			var lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				lines.Add(t + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, inv)));
			}
			File.WriteAllLines(path, lines);
		}

		static void Set(string key, object value)
		{
			values[key] = value;
			// Writes the file on every change, while Unity keeps changes in memory until Save or
			// quit.
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			values.Clear();
			Save();
		}
	}
}
