// The stand-in's player loop (what Unity's native engine does for scripts): the list of live objects, the life cycle
// in Unity's order, coroutines, Invoke, Destroy at the end of the frame, Instantiate's copy of a hierarchy, and the
// placeholders that stand for the editor's scenes and prefabs (see DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Coroutine> _endOfFrame = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> _invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
		static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
		static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
		static readonly List<Task> _pending = new List<Task>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int DeferWake;
		internal static bool MakingAssets;
		static int _growDepth;

		/// <summary>Real time that a frame waits for outside work in flight (HTTP) before it runs.</summary>
		public static int PendingWaitMs { get; set; } = 30000;

		#region objects
		internal static void Register(GameObject go)
		{
			_objects.Add(go);
			go.isAsset = MakingAssets;
			go._scene = SceneManager.LoadingScene ?? SceneManager.GetActiveScene();
		}
		internal static GameObject[] LiveObjects() { return _objects.Where(g => !g._destroyed && !g.isAsset).ToArray(); }

		internal static Component AddComponent(GameObject go, Type type, bool fill)
		{
			if (type == typeof(Transform)) return go.transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = go;
			go.Components.Add(c);
			if (fill) { FillFields(c, go); SceneComponentCreated?.Invoke(c); }
			if (DeferWake == 0 && go.activeInHierarchy && c is MonoBehaviour mb) WakeOne(mb);
			return c;
		}

		/// <summary>Called for each component that a scene or a placeholder holds, once its fields are filled: the start adds
		/// there the editor's data that the code does not hold (e.g. the inspector's event wiring).</summary>
		public static event Action<Component> SceneComponentCreated;

		/// <summary>Adds a component that a scene holds: its serialized fields that the editor would have wired get placeholders.</summary>
		public static Component AddSceneComponent(GameObject go, Type type)
		{
			Component c = AddComponent(go, type, true);
			if (SceneManager.LoadingScene != null) _sceneParts.Add(c);
			return c;
		}
		static readonly List<Component> _sceneParts = new List<Component>();
		static readonly List<(object owner, FieldInfo field, Component blank)> _blankParts = new List<(object, FieldInfo, Component)>();

		/// <summary>
		/// After a scene is built: a field that got a blank part while the scene holds a part of that type was wired by the
		/// editor to that part, so it points there and the blank goes.
		/// </summary>
		internal static void LinkScene()
		{
			foreach (var b in _blankParts)
			{
				Component part = _sceneParts.FirstOrDefault(c => c.GetType() == b.field.FieldType && c != b.blank);
				if (part == null || b.field.GetValue(b.owner) != b.blank) continue;
				b.field.SetValue(b.owner, part);
				DestroyNow(b.blank.gameObject);
			}
			_blankParts.Clear();
			_sceneParts.Clear();
		}
		public static T AddSceneComponent<T>(GameObject go) where T : Component { return (T)AddComponent(go, typeof(T), true); }

		/// <summary>
		/// A placeholder grows what is asked of it, but not a base class of the game's own (a caller asking for one is
		/// looking for whichever kind is there, not for a blank part), and not past a few generations of grown parts.
		/// </summary>
		internal static Component Grow(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters || IsGameBase(type) || go.GrowLevel > 8) return null;
			// a scene's own script stands where the scene put it, and an object holds one kind of a game base class (e.g. one
			// window): an object holding another script of the game that is asked for these is being checked for them
			if (go.Components.Any(c => c is MonoBehaviour && IsGameType(c.GetType()) && (SceneScripts.Contains(type) || SameGameBase(c.GetType(), type)))) return null;
			_growDepth++;
			try { return AddComponent(go, type, _growDepth <= 3); }
			finally { _growDepth--; }
		}

		/// <summary>The scripts that the scenes hold at their roots (the start lists them).</summary>
		public static readonly HashSet<Type> SceneScripts = new HashSet<Type>();

		static bool SameGameBase(Type held, Type asked)
		{
			for (Type t = held.BaseType; t != null && IsGameType(t); t = t.BaseType) if (t.IsAssignableFrom(asked)) return true;
			return false;
		}

		static readonly Dictionary<Type, bool> _gameBases = new Dictionary<Type, bool>();
		static bool IsGameBase(Type type)
		{
			if (!IsGameType(type)) return false;
			if (!_gameBases.TryGetValue(type, out bool b))
				_gameBases[type] = b = type.Assembly.GetTypes().Any(t => t.BaseType == type);
			return b;
		}
		#endregion

		#region life cycle
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			_methods[(type, name)] = m;
			return m;
		}

		static object Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				object r = m.Invoke(mb, ps.Length == 0 ? null : new[] { hasArg || arg != null ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				if (r is IEnumerator e && mb._gameObject != null && mb._gameObject.activeInHierarchy) StartCoroutine(mb, e, name);
				return r;
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, mb); }
			catch (ArgumentException ex) { Debug.LogException(ex, mb); }
			return null;
		}
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
		{
			if (FindMethod(mb.GetType(), name) == null) return false;
			Call(mb, name, arg, arg != null);
			return true;
		}

		static void WakeOne(MonoBehaviour mb)
		{
			if (mb._destroyed) return;
			if (!mb._awoken) { mb._awoken = true; Call(mb, "Awake"); }
			if (mb._enabled && !mb._enabledSent && !mb._destroyed && mb._gameObject.activeInHierarchy)
			{
				mb._enabledSent = true;
				Call(mb, "OnEnable");
				if (!mb._started && !mb._startPending) { mb._startPending = true; _startQueue.Add(mb); }
			}
		}
		internal static void Wake(GameObject go)
		{
			if (DeferWake > 0 || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.Components.OfType<MonoBehaviour>().ToArray()) WakeOne(mb);
			foreach (Transform ch in go.transform.Children.ToArray()) Wake(ch.gameObject);
		}
		static void Sleep(GameObject go)
		{
			foreach (MonoBehaviour mb in go.Components.OfType<MonoBehaviour>().ToArray()) SleepOne(mb);
			foreach (Transform ch in go.transform.Children.ToArray()) if (ch.gameObject._activeSelf) Sleep(ch.gameObject);
		}
		static void SleepOne(MonoBehaviour mb)
		{
			StopCoroutines(mb, c => true);
			if (!mb._enabledSent) return;
			mb._enabledSent = false;
			Call(mb, "OnDisable");
		}
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (nowActive) Wake(go); else Sleep(go);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || b._gameObject == null || !b._gameObject.activeInHierarchy || DeferWake > 0) return;
			if (b._enabled) WakeOne(mb);
			else if (mb._enabledSent) { mb._enabledSent = false; Call(mb, "OnDisable"); }
		}
		#endregion

		#region destroy
		internal static void ScheduleDestroy(Object obj, float t) { _destroyQueue.Add((obj, Time.time + t)); }
		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform ch in go.transform.Children.ToArray()) DestroyNow(ch.gameObject);
				foreach (Component c in go.Components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.parent?.Children.Remove(go.transform);
				go._destroyed = true;
				go.transform._destroyed = true;
				_objects.Remove(go);
				return;
			}
			if (obj is MonoBehaviour mb)
			{
				if (mb._gameObject.activeInHierarchy) SleepOne(mb);
				_invokes.RemoveAll(i => i.owner == mb);
				if (mb._awoken) Call(mb, "OnDestroy");
			}
			if (obj is Transform tr) { DestroyNow(tr.gameObject); return; }
			if (obj is Component comp) comp._gameObject?.Components.Remove(comp);
			obj._destroyed = true;
		}
		#endregion

		#region coroutines and invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner._gameObject == null || !owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
			co.Stack.Push(routine);
			_coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in _coroutines.Where(c => c.Owner == owner && which(c)).ToArray()) Finish(c);
		}
		static void Finish(Coroutine c)
		{
			c.Finished = true;
			_coroutines.Remove(c);
			_endOfFrame.Remove(c);
		}
		static bool Ready(Coroutine c)
		{
			switch (c.Waiting)
			{
				case null: return Time.frameCount > c.YieldFrame;
				case WaitForSeconds _: return Time.time >= c.ResumeAt;
				case Coroutine other: return other.Finished;
				case AsyncOperation op: return op.isDone;
				case WaitForEndOfFrame _: return false;
				default: return Time.frameCount > c.YieldFrame;
			}
		}
		static void Advance(Coroutine co)
		{
			while (!co.Finished)
			{
				IEnumerator top = co.Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex, co.Owner); Finish(co); return; }
				if (!more)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				co.YieldFrame = Time.frameCount;
				co.Waiting = y;
				switch (y)
				{
					case IEnumerator nested: co.Stack.Push(nested); co.Waiting = null; continue;
					case WaitForSeconds w: co.ResumeAt = Time.time + w.Seconds; return;
					case WaitForEndOfFrame _: _endOfFrame.Add(co); return;
					case Coroutine other when other.Finished: continue;
					case AsyncOperation op when op.isDone: continue;
					default: return;
				}
			}
		}
		static void RunCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (c.Finished) continue;
				if (c.Owner._destroyed || c.Owner._gameObject == null || !c.Owner._gameObject.activeInHierarchy) { Finish(c); continue; }
				if (Ready(c)) Advance(c);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) { _invokes.Add((owner, method, Time.time + time, repeat)); }
		internal static void CancelInvoke(MonoBehaviour owner, string method) { _invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return _invokes.Any(i => i.owner == owner && (method == null || i.method == method)); }
		static void RunInvokes()
		{
			foreach (var inv in _invokes.ToArray())
			{
				if (Time.time < inv.at || !_invokes.Contains(inv)) continue;
				_invokes.Remove(inv);
				if (inv.owner._destroyed) continue;
				if (inv.repeat > 0) _invokes.Add((inv.owner, inv.method, inv.at + inv.repeat, inv.repeat));
				Call(inv.owner, inv.method);
			}
		}

		internal static void AddOperation(AsyncOperation op) { _operations.Add(op); }
		/// <summary>Outside work (an HTTP request) that the next frame waits for, so game time does not run ahead of it.</summary>
		public static void AddPending(Task task) { lock (_pending) _pending.Add(task); }
		#endregion

		#region frame
		/// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy.</summary>
		public static void Step()
		{
			Task[] pending;
			lock (_pending) { pending = _pending.ToArray(); _pending.Clear(); }
			if (pending.Length > 0) Task.WaitAll(pending.Select(t => t.ContinueWith(_ => { })).ToArray(), PendingWaitMs);
			Time.Advance();
			foreach (AsyncOperation op in _operations.ToArray())
				if (op.allowSceneActivation && Time.frameCount > op.StartFrame) { _operations.Remove(op); op.Complete(); }
			while (_startQueue.Count > 0)
			{
				MonoBehaviour[] starting = _startQueue.ToArray();
				_startQueue.Clear();
				foreach (MonoBehaviour mb in starting)
				{
					mb._startPending = false;
					if (mb._destroyed || mb._started) continue;
					if (!mb.isActiveAndEnabled) continue;
					mb._started = true;
					Call(mb, "Start");
				}
			}
			ForEachRunning("Update");
			RunCoroutines();
			RunInvokes();
			ForEachRunning("LateUpdate");
			foreach (Coroutine c in _endOfFrame.ToArray()) { _endOfFrame.Remove(c); if (!c.Finished) Advance(c); }
			foreach (var d in _destroyQueue.ToArray())
				if (Time.time >= d.at) { _destroyQueue.Remove(d); DestroyNow(d.obj); }
		}
		static void ForEachRunning(string message)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.Components.ToArray())
					if (c is MonoBehaviour mb && mb._started && mb.isActiveAndEnabled && !mb._destroyed && FindMethod(mb.GetType(), message) != null)
						Call(mb, message);
			}
		}
		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
		/// <summary>Closes the app as Unity does: OnApplicationQuit to every active script, then Application.quitting.</summary>
		public static void Quit() { ForEachRunning("OnApplicationQuit"); Application.RaiseQuitting(); }
		/// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) { if (done()) return true; Step(); }
			return done();
		}
		/// <summary>Forgets every object, scene, coroutine and clock, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in _objects.ToArray()) { go._destroyed = true; foreach (Component c in go.Components) c._destroyed = true; }
			_objects.Clear(); _coroutines.Clear(); _endOfFrame.Clear(); _invokes.Clear(); _destroyQueue.Clear();
			_startQueue.Clear(); _operations.Clear(); DeferWake = 0; MakingAssets = false; _sceneParts.Clear(); _blankParts.Clear();
			lock (_pending) _pending.Clear();
			Time.Reset();
			SceneManager.Reset();
			Resources.Reset();
		}
		#endregion

		#region copies and placeholders
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}
		static bool IsGameType(Type t)
		{
			string a = t.Assembly.GetName().Name;
			return a != "UnityEngine" && a != "Assembly-CSharp-firstpass" && !a.StartsWith("System") && a != "mscorlib";
		}
		/// <summary>The fields a copy takes: the game's serialized ones, and the whole state of engine and plug-in parts.</summary>
		static IEnumerable<FieldInfo> Fields(Type type, bool gameOnly)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool game = IsGameType(t);
				if (gameOnly && !game) yield break;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (game ? IsSerialized(f) : !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
			}
		}

		internal static GameObject CopyHierarchy(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			DeferWake++;
			bool wasAssets = MakingAssets;
			MakingAssets = false;
			GameObject copy;
			try
			{
				copy = CopyObjects(original, map);
				copy.name = original.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component src && !(src is Transform))
						foreach (FieldInfo f in Fields(src.GetType(), false))
							f.SetValue(pair.Value, CopyValue(f.GetValue(src), map, 0));
			}
			finally { MakingAssets = wasAssets; DeferWake--; }
			if (parent != null) copy.transform.SetParent(parent, false);
			Wake(copy);
			return copy;
		}
		static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, isPlaceholder = src.isPlaceholder, GrowLevel = src.GrowLevel };
			go._activeSelf = src._activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.Components)
			{
				if (c is Transform) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc._gameObject = go;
				if (c is Behaviour b) ((Behaviour)cc)._enabled = b._enabled;
				go.Components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform ch in src.transform.Children)
				CopyObjects(ch.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object m) ? m : o;
				case string _: return v;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1));
					return nl;
			}
			Type t = v.GetType();
			if (t.IsClass && t.IsSerializable && depth < 8 && !(v is Delegate) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object n = Activator.CreateInstance(t);
				for (Type b = t; b != null; b = b.BaseType)	// with the private fields of its base types (a UnityEvent's persistent calls)
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}

		/// <summary>Fills the serialized fields that the editor would have wired and that are still null.</summary>
		static void FillFields(object target, GameObject owner)
		{
			foreach (FieldInfo f in Fields(target.GetType(), true))
			{
				if (f.GetValue(target) != null) continue;
				object v = Blank(f.FieldType, f.Name, owner, 0);
				if (v != null) f.SetValue(target, v);
				if (v is Component part && SceneManager.LoadingScene != null) _blankParts.Add((target, f, part));
			}
		}
		static object Blank(Type t, string name, GameObject owner, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (_growDepth > 3 || (t != typeof(GameObject) && t != typeof(Transform) && (t.IsAbstract || t.ContainsGenericParameters))) return null;
				// a part of a prefab or scene was wired to the game's component on one of its parents (a window's contents to the window)
				if (IsGameType(t))
					for (Transform p = owner.transform.parent; p != null; p = p.parent)
						foreach (Component c in p.gameObject.Components) if (t.IsInstanceOfType(c)) return c;
				GameObject go = PlaceholderFor(name, owner);
				if (t == typeof(GameObject)) return go;
				if (t == typeof(Transform)) return go.transform;
				return go.GetComponent(t);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
				var asset = (Object)Activator.CreateInstance(t, true);
				asset.name = name;
				FillFields(asset, owner);
				return asset;
			}
			if (t.IsClass && !t.IsAbstract && t.IsSerializable && depth < 4 && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(t))
			{
				object n = Activator.CreateInstance(t);
				FillFields(n, owner);
				return n;
			}
			return null;
		}
		/// <summary>A blank object for a field: a prefab (named *pref*) is an asset outside the scene, anything else a child.</summary>
		static GameObject PlaceholderFor(string name, GameObject owner)
		{
			bool prefab = name.IndexOf("pref", StringComparison.OrdinalIgnoreCase) >= 0;
			bool was = MakingAssets;
			MakingAssets = prefab || owner.isAsset;
			try
			{
				// a prefab is an asset of its own: its generations count from it
				var go = new GameObject(name) { isPlaceholder = true, layer = owner.layer, GrowLevel = prefab ? 0 : owner.GrowLevel + 1 };
				if (!prefab) go.transform.SetParent(owner.transform, false);
				return go;
			}
			finally { MakingAssets = was; }
		}
		/// <summary>A blank prefab or asset object, outside every scene, that grows what it is asked for.</summary>
		public static GameObject CreatePlaceholderAsset(string name)
		{
			bool was = MakingAssets;
			MakingAssets = true;
			try { return new GameObject(name) { isPlaceholder = true }; }
			finally { MakingAssets = was; }
		}
		#endregion
	}
}
