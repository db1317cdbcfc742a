// Stand-in for Unity's PlayerPrefs: int, float and string values kept in a JSON file
// (path from the environment variable UNITY_PLAYERPREFS, else PlayerPrefs.json under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

	public static class PlayerPrefs
	{
		static readonly object _lock = new object();
		static Dictionary<string, object> _values;
		static string _path;

		/// <summary>The file the values are kept in.</summary>
		public static string FilePath
		{
			get
			{
				if (_path == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
					_path = string.IsNullOrEmpty(env) ? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json") : env;
				}
				return _path;
			}
			set { lock (_lock) { _path = value; _values = null; } }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, object>();
				try
				{
					if (File.Exists(FilePath))
					{
						using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
						foreach (var p in doc.RootElement.EnumerateObject())
						{
							string type = p.Value.GetProperty("type").GetString();
							var v = p.Value.GetProperty("value");
							_values[p.Name] = type == "int" ? v.GetInt32() : type == "float" ? (object)v.GetSingle() : v.GetString();
						}
					}
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
				return _values;
			}
		}

		/// <summary>Forgets the values in memory and reads the file again.</summary>
		public static void Reload() { lock (_lock) _values = null; }

		static void Set(string key, object value) { lock (_lock) Values[key] = value; }
		static T Get<T>(string key, T defaultValue) { lock (_lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key) => Get(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static float GetFloat(string key) => Get(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static bool HasKey(string key) { lock (_lock) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (_lock) Values.Remove(key); }
		public static void DeleteAll() { lock (_lock) Values.Clear(); }

		public static void Save()
		{
			lock (_lock)
			{
				using var ms = new MemoryStream();
				using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					w.WriteStartObject();
					foreach (var kv in Values)
					{
						w.WriteStartObject(kv.Key);
						switch (kv.Value)
						{
							case int i: w.WriteString("type", "int"); w.WriteNumber("value", i); break;
							case float f: w.WriteString("type", "float"); w.WriteNumber("value", f); break;
							default: w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); break;
						}
						w.WriteEndObject();
					}
					w.WriteEndObject();
				}
				try
				{
					string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
					if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
					File.WriteAllBytes(FilePath, ms.ToArray());
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
			}
		}
	}
}
