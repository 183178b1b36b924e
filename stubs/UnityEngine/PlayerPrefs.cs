// Stand-in for UnityEngine (not the engine): PlayerPrefs kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_Values;
		static readonly object s_Lock = new object();
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in ((JObject)PlainForm.Read(FilePath)).Properties())
						s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
				return s_Values;
			}
		}
		static T Get<T>(string key, T defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
		/// <summary>
		/// Each set writes the whole file at once; Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set(string key, object value) { lock (s_Lock) { Values[key] = value; Save(); } }

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_Lock) { Values.Remove(key); Save(); } }
		public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Save(); } }
		public static void Save() { lock (s_Lock) File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
	}
}
