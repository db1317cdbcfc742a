// Stand-in for UnityEngine.SceneManagement: a scene is the set of root objects that the start registers for its
// name (the editor's scene files are not here); loading one runs that registration, unloading destroys its roots.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal int _handle;
		public int handle { get { return _handle; } }
		public string name { get { return SceneManager.Info(this)?.Name ?? ""; } set { } }
		public string path { get { return name; } }
		public int buildIndex { get { return SceneManager.BuildIndex(name); } }
		public bool isLoaded { get { return SceneManager.Info(this)?.Loaded ?? false; } }
		public bool IsValid() { return SceneManager.Info(this) != null; }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public GameObject[] GetRootGameObjects()
		{
			int h = _handle;
			return Engine.LiveObjects().Where(g => g.transform.parent == null && g._scene._handle == h).ToArray();
		}
		public override bool Equals(object o) { return o is Scene s && s._handle == _handle; }
		public override int GetHashCode() { return _handle; }
		public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
		public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
	}

	public static class SceneManager
	{
		internal class SceneInfo { public string Name; public bool Loaded; }
		static readonly Dictionary<int, SceneInfo> _scenes = new Dictionary<int, SceneInfo>();
		static readonly Dictionary<string, Action> _registered = new Dictionary<string, Action>();
		static readonly List<string> _order = new List<string>();
		static int _nextHandle;
		static Scene _active;
		internal static Scene? LoadingScene;
		internal static Scene DontDestroyScene;

		static SceneManager() { Reset(); }
		internal static void Reset()
		{
			_scenes.Clear();
			_active = NewScene("");
			DontDestroyScene = NewScene("DontDestroyOnLoad");
			LoadingScene = null;
		}
		static Scene NewScene(string name)
		{
			var s = new Scene { _handle = ++_nextHandle };
			_scenes[s._handle] = new SceneInfo { Name = name, Loaded = true };
			return s;
		}
		internal static SceneInfo Info(Scene s) { return _scenes.TryGetValue(s._handle, out SceneInfo i) ? i : null; }
		internal static int BuildIndex(string name) { return _order.IndexOf(name); }

		/// <summary>Registers what a scene holds: the action creates its root objects (the start does this for each scene).</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!_registered.ContainsKey(name)) _order.Add(name);
			_registered[name] = build;
		}
		public static bool IsRegistered(string name) { return _registered.ContainsKey(name); }

		public static int sceneCount { get { return Loaded().Count(); } }
		public static int sceneCountInBuildSettings { get { return _order.Count; } }
		static IEnumerable<Scene> Loaded()
		{
			return _scenes.Where(p => p.Value.Loaded && p.Key != DontDestroyScene._handle).Select(p => new Scene { _handle = p.Key });
		}
		public static Scene GetActiveScene() { return _active; }
		public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; _active = scene; return true; }
		public static Scene GetSceneAt(int index) { return Loaded().ElementAt(index); }
		public static Scene GetSceneByName(string name) { return Loaded().LastOrDefault(s => s.name == name); }
		public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.transform.root.gameObject._scene = scene; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(_order[sceneBuildIndex], LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!_registered.TryGetValue(sceneName, out Action build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
				foreach (Scene s in Loaded().ToArray()) Unload(s);
			Scene scene = NewScene(sceneName);
			if (mode == LoadSceneMode.Single || !_active.isLoaded) _active = scene;
			LoadingScene = scene;
			Engine.DeferWake++;
			try { build(); Engine.LinkScene(); }
			finally { Engine.DeferWake--; LoadingScene = null; }
			Time.LevelLoadTime = Time.time;
			foreach (GameObject go in scene.GetRootGameObjects()) Engine.Wake(go);
		}
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation { Work = () => LoadScene(sceneName, mode) };
			Engine.AddOperation(op);
			return op;
		}
		static void Unload(Scene s)
		{
			foreach (GameObject go in s.GetRootGameObjects()) Engine.DestroyNow(go);
			_scenes[s._handle].Loaded = false;
			if (_active == s) _active = Loaded().FirstOrDefault();
		}
		public static bool UnloadScene(string sceneName)
		{
			Scene s = GetSceneByName(sceneName);
			if (!s.IsValid()) return false;
			Unload(s);
			return true;
		}
		public static bool UnloadScene(Scene scene) { if (!scene.isLoaded) return false; Unload(scene); return true; }
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { Work = () => UnloadScene(sceneName) };
			Engine.AddOperation(op);
			return op;
		}
	}
}
