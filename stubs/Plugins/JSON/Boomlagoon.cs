// Stand-in for Boomlagoon JSON (Boomlagoon.JSON): JSONObject, JSONArray and JSONValue read from text (through
// System.Text.Json; Parse answers null for text that is not a JSON object) and written back by ToString.
// The game only imports the namespace (BattleManager.Enums.cs), so this is the small core of the library's calls.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; }
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(JSONValueType type) { Type = type; }
		public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
		public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
		public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }
		public JSONValue(JSONArray array) { Type = array == null ? JSONValueType.Null : JSONValueType.Array; Array = array; }
		public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

		public static implicit operator JSONValue(string str) { return new JSONValue(str); }
		public static implicit operator JSONValue(double number) { return new JSONValue(number); }
		public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
		public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }
		public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }

		internal static JSONValue From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject o = new JSONObject();
					foreach (JsonProperty p in e.EnumerateObject()) o.Add(p.Name, From(p.Value));
					return o;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement c in e.EnumerateArray()) a.Add(From(c));
					return a;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return new JSONValue(JSONValueType.Null);
			}
		}

		public override string ToString()
		{
			switch (Type)
			{
				case JSONValueType.String: return JsonSerializer.Serialize(Str);
				case JSONValueType.Number: return Number.ToString("R", CultureInfo.InvariantCulture);
				case JSONValueType.Object: return Obj.ToString();
				case JSONValueType.Array: return Array.ToString();
				case JSONValueType.Boolean: return Boolean ? "true" : "false";
				default: return "null";
			}
		}
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly List<JSONValue> _values = new List<JSONValue>();
		public void Add(JSONValue value) { _values.Add(value); }
		public JSONValue this[int index] { get { return _values[index]; } set { _values[index] = value; } }
		public int Length { get { return _values.Count; } }
		public void Remove(int index) { _values.RemoveAt(index); }
		public void Clear() { _values.Clear(); }
		public IEnumerator<JSONValue> GetEnumerator() { return _values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _values.GetEnumerator(); }
		public override string ToString() { return "[" + string.Join(",", _values.Select(v => v == null ? "null" : v.ToString())) + "]"; }
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly Dictionary<string, JSONValue> _values = new Dictionary<string, JSONValue>();

		public static JSONObject Parse(string jsonString)
		{
			if (string.IsNullOrEmpty(jsonString)) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(jsonString))
					return doc.RootElement.ValueKind == JsonValueKind.Object ? JSONValue.From(doc.RootElement).Obj : null;
			}
			catch (JsonException) { return null; }
		}

		public bool ContainsKey(string key) { return _values.ContainsKey(key); }
		public JSONValue GetValue(string key) { JSONValue v; return _values.TryGetValue(key, out v) ? v : null; }
		public string GetString(string key) { JSONValue v = GetValue(key); return v == null ? string.Empty : v.Str; }
		public double GetNumber(string key) { JSONValue v = GetValue(key); return v == null ? double.NaN : v.Number; }
		public JSONObject GetObject(string key) { JSONValue v = GetValue(key); return v == null ? null : v.Obj; }
		public bool GetBoolean(string key) { JSONValue v = GetValue(key); return v != null && v.Boolean; }
		public JSONArray GetArray(string key) { JSONValue v = GetValue(key); return v == null ? null : v.Array; }
		public JSONValue this[string key] { get { return GetValue(key); } set { _values[key] = value; } }
		public void Add(string key, JSONValue value) { _values[key] = value; }
		public void Remove(string key) { _values.Remove(key); }
		public void Clear() { _values.Clear(); }
		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return _values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _values.GetEnumerator(); }
		public override string ToString()
		{
			return "{" + string.Join(",", _values.Select(kv => JsonSerializer.Serialize(kv.Key) + ":" + (kv.Value == null ? "null" : kv.Value.ToString()))) + "}";
		}
	}
}
