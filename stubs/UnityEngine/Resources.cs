// Stand-in for UnityEngine.Resources: assets the start registers by path, text files under a data folder,
// and a blank placeholder for an asset found nowhere (missing art).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		/// <summary>Folder whose files stand for Resources/ text assets (path + .txt/.json/.bytes); from UNITY_RESOURCES.</summary>
		public static string RootPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_RESOURCES");

		internal static void Reset() { _assets.Clear(); }
		/// <summary>Registers an asset (a prefab built by the start, data) under its Resources path.</summary>
		public static void Register(string path, Object asset) { _assets[path] = asset; }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (_assets.TryGetValue(path, out Object found) && found != null)
			{
				if (type.IsInstanceOfType(found)) return found;
				if (found is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			}
			Object asset = FromFile(path, type) ?? Blank(path, type);
			if (asset != null) _assets[path] = asset is Component c ? c.gameObject : asset;
			return asset;
		}
		static Object FromFile(string path, Type type)
		{
			if (string.IsNullOrEmpty(RootPath) || !type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in new[] { ".txt", ".json", ".bytes", ".csv", "" })
			{
				string f = Path.Combine(RootPath, path + ext);
				if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(path) };
			}
			return null;
		}
		static Object Blank(string path, Type type)
		{
			string name = path.Split('/').Last();
			if (type == typeof(Object) || type == typeof(GameObject)) return Engine.CreatePlaceholderAsset(name);
			if (typeof(Component).IsAssignableFrom(type)) return Engine.CreatePlaceholderAsset(name).GetComponent(type);
			if (type.IsAbstract) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			string prefix = path.TrimEnd('/') + "/";
			return _assets.Where(p => (p.Key == path || p.Key.StartsWith(prefix)) && type.IsInstanceOfType(p.Value)).Select(p => p.Value).ToArray();
		}
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest();
			r.Work = () => r.asset = Load(path, type);
			Engine.AddOperation(r);
			return r;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			Engine.AddOperation(op);
			return op;
		}
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
