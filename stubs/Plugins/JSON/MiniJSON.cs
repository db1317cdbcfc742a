// Stand-in for MiniJSON's Json: Deserialize reads JSON (through System.Text.Json) into Dictionary<string, object>,
// List<object>, long, double, string, bool and null (null for text that is not JSON); Serialize writes those and
// other dictionaries, lists, numbers, enums (as numbers) and objects (as their ToString text) back to JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
					return Read(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement c in e.EnumerateArray()) l.Add(Read(c));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					if (e.TryGetInt64(out n)) return n;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object v)
		{
			if (v == null) { sb.Append("null"); return; }
			if (v is string s) { WriteString(sb, s); return; }
			if (v is bool b) { sb.Append(b ? "true" : "false"); return; }
			if (v is char ch) { WriteString(sb, ch.ToString()); return; }
			if (v is IDictionary dict)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in dict)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, kv.Key.ToString());
					sb.Append(':');
					Write(sb, kv.Value);
				}
				sb.Append('}');
				return;
			}
			if (v is IEnumerable list)
			{
				sb.Append('[');
				bool first = true;
				foreach (object o in list)
				{
					if (!first) sb.Append(',');
					first = false;
					Write(sb, o);
				}
				sb.Append(']');
				return;
			}
			if (v is float f) { sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return; }
			if (v is double dbl) { sb.Append(dbl.ToString("R", CultureInfo.InvariantCulture)); return; }
			if (v is Enum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
			if (v is IConvertible c && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal)
			{
				sb.Append(c.ToString(CultureInfo.InvariantCulture));
				return;
			}
			WriteString(sb, v.ToString());
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < 32 || c > 126) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
