// Stands in for the Unity engine: UnityEngine.PlayerPrefs. Kept in a JSON file, written on every change: the path in
// LANLEVO_PLAYERPREFS, else PlayerPrefs.json next to the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		private class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static readonly object _lock = new object();
		private static Store _store;

		private static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("LANLEVO_PLAYERPREFS");
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json") : path;
			}
		}

		private static Store Prefs
		{
			get
			{
				if (_store == null)
				{
					string path = FilePath;
					_store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				}
				return _store;
			}
		}

		public static bool HasKey(string key)
		{
			lock (_lock)
				return Prefs.Ints.ContainsKey(key) || Prefs.Strings.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (_lock)
			{
				int value;
				return Prefs.Ints.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (_lock)
			{
				string value;
				return Prefs.Strings.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		// A key holds one value: setting it as one type drops it as the other.
		public static void SetInt(string key, int value)
		{
			lock (_lock)
			{
				Prefs.Strings.Remove(key);
				Prefs.Ints[key] = value;
				Save();
			}
		}

		public static void SetString(string key, string value)
		{
			lock (_lock)
			{
				Prefs.Ints.Remove(key);
				Prefs.Strings[key] = value;
				Save();
			}
		}

		/// <summary>
		/// Save is private here and runs inside each Set call. Unity's PlayerPrefs.Save is public,
		/// and Unity otherwise writes the values out when the application quits.
		/// </summary>
		private static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_store));
		}
	}
}
