// Stand-in of the Unity engine for headless runs: UnityEngine.PlayerPrefs, kept in the file
// PlayerPrefs.json under Application.persistentDataPath (written on each change and on Save).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public partial class PlayerPrefs
	{
		// key -> [type ("int", "float", "string"), value]
		static SortedDictionary<string, string[]> s_Values = new SortedDictionary<string, string[]>();

		internal static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		internal static void Reload()
		{
			s_Values = new SortedDictionary<string, string[]>();
			if (string.IsNullOrEmpty(Application.persistentDataPath) || !File.Exists(FilePath)) return;
			Dictionary<string, string[]> loaded = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
			if (loaded != null)
				foreach (KeyValuePair<string, string[]> pair in loaded) s_Values[pair.Key] = pair.Value;
		}

		public static void Save()
		{
			if (string.IsNullOrEmpty(Application.persistentDataPath)) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
		}

		static void Set(string key, string type, string value)
		{
			s_Values[key] = new string[] { type, value };
			// Every change rewrites the whole file at once, whereas Unity keeps changes in memory
			// until Save or quitting.
			Save();
		}

		static string Get(string key, string type)
		{
			string[] entry;
			if (key != null && s_Values.TryGetValue(key, out entry) && entry.Length == 2 && entry[0] == type) return entry[1];
			return null;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value ?? "");
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key, "string");
			return v ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			return key != null && s_Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (key != null && s_Values.Remove(key)) Save();
		}
	}
}
