// Stand-in for Unity's JsonUtility, following Unity's serialization rules: public fields and [SerializeField] private fields
// (base classes first), of primitive, string, enum, array, List<T> and [Serializable] class/struct types; properties, statics,
// readonly and [NonSerialized] fields are skipped. Reading creates nested [Serializable] objects, arrays and lists even when
// the JSON lacks them (Unity never leaves them null); absent strings stay null. Parsing and writing go through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly JsonDocumentOptions _options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 256 };

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (type == null) throw new ArgumentNullException(nameof(type));
			if (string.IsNullOrWhiteSpace(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			var obj = NewInstance(type);
			Overwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (string.IsNullOrWhiteSpace(json)) return;
			if (objectToOverwrite.GetType().IsValueType) throw new ArgumentException("Cannot overwrite a value type");
			Overwrite(json, objectToOverwrite);
		}

		static void Overwrite(string json, object target)
		{
			JsonDocument doc;
			try { doc = JsonDocument.Parse(json, _options); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				Populate(doc.RootElement, target, 0);
			}
		}

		// ---- which fields and types Unity serializes ----
		static FieldInfo[] Fields(Type type)
		{
			lock (_fieldCache)
			{
				if (_fieldCache.TryGetValue(type, out var cached)) return cached;
				var chain = new List<Type>();
				for (var b = type; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
				{
					if (b.Assembly == typeof(JsonUtility).Assembly && !b.IsValueType) break;
					chain.Insert(0, b);
				}
				var list = new List<FieldInfo>();
				foreach (var t in chain)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						if (!IsSupported(f.FieldType, true)) continue;
						list.Add(f);
					}
				var arr = list.ToArray();
				_fieldCache[type] = arr;
				return arr;
			}
		}

		static bool IsPrimitive(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static bool IsSupported(Type t, bool allowCollection)
		{
			if (t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
			if (IsPrimitive(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSupported(t.GetElementType(), false);
			if (IsList(t)) return allowCollection && IsSupported(t.GetGenericArguments()[0], false);
			return IsSerializableObject(t);
		}

		static bool IsSerializableObject(Type t)
		{
			if (t.IsInterface || t.IsAbstract || t.IsPointer || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (typeof(Object).IsAssignableFrom(t)) return false; // engine objects are written as references; not kept here
			if (t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- reading ----
		static void Populate(JsonElement obj, object target, int depth)
		{
			var fields = Fields(target.GetType());
			var seen = new HashSet<FieldInfo>();
			foreach (var prop in obj.EnumerateObject())
			{
				var f = Array.Find(fields, x => x.Name == prop.Name) ?? Array.Find(fields, x => x.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == prop.Name));
				if (f == null) continue;
				seen.Add(f);
				f.SetValue(target, Read(prop.Value, f.FieldType, f.GetValue(target), depth + 1));
			}
			foreach (var f in fields)
				if (!seen.Contains(f) && f.GetValue(target) == null)
				{
					var v = Blank(f.FieldType, depth + 1);
					if (v != null) f.SetValue(target, v);
				}
		}

		// What Unity puts in a field that the JSON lacks: an empty array or list, a new [Serializable] object (strings stay null).
		static object Blank(Type t, int depth)
		{
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (t.IsValueType || t == typeof(string) || depth > MaxDepth) return null;
			var o = NewInstance(t);
			FillBlanks(o, depth);
			return o;
		}

		static void FillBlanks(object o, int depth)
		{
			foreach (var f in Fields(o.GetType()))
				if (f.GetValue(o) == null) { var v = Blank(f.FieldType, depth + 1); if (v != null) f.SetValue(o, v); }
		}

		static object Read(JsonElement el, Type t, object existing, int depth)
		{
			if (t == typeof(string))
			{
				switch (el.ValueKind)
				{
					case JsonValueKind.String: return el.GetString();
					case JsonValueKind.Number: return el.GetRawText();
					case JsonValueKind.True: return "true";
					case JsonValueKind.False: return "false";
					case JsonValueKind.Null: return null;
					default: return el.GetRawText();
				}
			}
			if (t.IsEnum)
			{
				if (el.ValueKind == JsonValueKind.String && Enum.TryParse(t, el.GetString(), true, out var ev)) return ev;
				return Enum.ToObject(t, Convert.ChangeType(ReadNumber(el, Enum.GetUnderlyingType(t)), Enum.GetUnderlyingType(t)));
			}
			if (t.IsPrimitive) return ReadNumber(el, t);
			if (t.IsArray)
			{
				var et = t.GetElementType();
				if (el.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
				var arr = Array.CreateInstance(et, el.GetArrayLength());
				int i = 0;
				foreach (var item in el.EnumerateArray()) arr.SetValue(Read(item, et, null, depth), i++);
				return arr;
			}
			if (IsList(t))
			{
				var et = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				if (el.ValueKind == JsonValueKind.Array) foreach (var item in el.EnumerateArray()) list.Add(Read(item, et, null, depth));
				return list;
			}
			// [Serializable] class or struct
			if (depth > MaxDepth) return existing;
			var target = existing ?? NewInstance(t);
			if (el.ValueKind == JsonValueKind.Object) Populate(el, target, depth);
			else FillBlanks(target, depth);
			return target;
		}

		static object ReadNumber(JsonElement el, Type t)
		{
			double d = 0; long l = 0; bool isInt = false;
			switch (el.ValueKind)
			{
				case JsonValueKind.Number:
					if (el.TryGetInt64(out l)) { isInt = true; d = l; } else d = el.GetDouble();
					break;
				case JsonValueKind.String:
					string s = el.GetString();
					if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) { isInt = true; d = l; }
					else if (t == typeof(bool) && bool.TryParse(s, out var bv)) d = bv ? 1 : 0;
					else double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
					break;
				case JsonValueKind.True: d = 1; l = 1; isInt = true; break;
			}
			if (t == typeof(bool)) return d != 0;
			if (t == typeof(float)) return (float)d;
			if (t == typeof(double)) return d;
			if (!isInt) l = (long)d;
			if (t == typeof(int)) return unchecked((int)l);
			if (t == typeof(long)) return l;
			if (t == typeof(uint)) return unchecked((uint)l);
			if (t == typeof(ulong)) return el.ValueKind == JsonValueKind.Number && el.TryGetUInt64(out var ul) ? ul : unchecked((ulong)l);
			if (t == typeof(short)) return unchecked((short)l);
			if (t == typeof(ushort)) return unchecked((ushort)l);
			if (t == typeof(byte)) return unchecked((byte)l);
			if (t == typeof(sbyte)) return unchecked((sbyte)l);
			if (t == typeof(char)) return el.ValueKind == JsonValueKind.String && !isInt ? (el.GetString() is { Length: > 0 } cs ? cs[0] : '\0') : (char)l;
			return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
		}

		// ---- writing ----
		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var t = obj.GetType();
			if (IsPrimitive(t) || t.IsArray || IsList(t)) return "{}";
			using var ms = new System.IO.MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, SkipValidation = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return System.Text.Encoding.UTF8.GetString(ms.ToArray());
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			if (depth <= MaxDepth)
				foreach (var f in Fields(obj.GetType()))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t.IsEnum) { w.WriteRawValue(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), true); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t == typeof(float)) { w.WriteRawValue(FormatReal(((float)v).ToString("R", CultureInfo.InvariantCulture)), true); return; }
			if (t == typeof(double)) { w.WriteRawValue(FormatReal(((double)v).ToString("R", CultureInfo.InvariantCulture)), true); return; }
			if (t == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
			if (t.IsPrimitive) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture), true); return; }
			if (t.IsArray || IsList(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, et, depth);
				w.WriteEndArray();
				return;
			}
			if (v == null) { if (depth > MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); return; } v = NewInstance(t); }
			WriteObject(w, v, depth);
		}

		static string FormatReal(string s)
		{
			if (s == "NaN" || s.Contains("Infinity")) return s;
			return s.IndexOf('.') < 0 && s.IndexOf('E') < 0 ? s + ".0" : s;
		}
	}
}
