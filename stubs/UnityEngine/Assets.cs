// Stand-in for Unity's ScriptableObject and TextAsset: a data object made with CreateInstance (Awake and OnEnable called
// by name as Unity does), and a text/bytes asset.
using System;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = a.GetType(className);
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			}
			Debug.LogWarning("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Call(so, "Awake");
			Call(so, "OnEnable");
			return so;
		}
		static void Call(object o, string method)
		{
			for (var t = o.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) { m.Invoke(o, null); return; }
			}
		}
		public void SetDirty() { }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		/// <summary>Made from a file's bytes (the start's Resources uses it).</summary>
		public TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }
		public byte[] bytes => (byte[])_bytes.Clone();
		public string text
		{
			get
			{
				int start = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, start, _bytes.Length - start);
			}
		}
		public override string ToString() => text;
	}
}
