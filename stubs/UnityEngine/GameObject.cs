// Stand-in for UnityEngine.GameObject: components, active flags, tags and layers, messages, the Find functions,
// and the placeholder rule (a placeholder stands for editor-made art: asked for a component it lacks, it grows one).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal Scene _scene;
		/// <summary>True for objects that stand for the editor's art and layout (see DESIGN.md: placeholders).</summary>
		public bool isPlaceholder { get; set; }
		/// <summary>How many placeholders grew this one from each other (0 for the scene's own).</summary>
		internal int GrowLevel;
		/// <summary>True for a prefab or asset that is not in any scene: its components do not run.</summary>
		public bool isAsset { get; internal set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = new Transform();
			_transform.Attach(this);
			Components.Add(_transform);
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public Scene scene { get { return _transform.root.gameObject._scene; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_activeSelf) return false;
				Transform p = _transform.parent;
				if (p != null) return p.gameObject.activeInHierarchy;
				return !isAsset;
			}
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Engine.ActiveChanged(this, after);
		}
		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform c in _transform.Children.ToArray()) c.gameObject.SetActiveRecursively(state);
		}

		internal void MoveToScene(Scene s) { _scene = s; }

		#region components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, false); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in Components) if (type.IsInstanceOfType(c)) return c;
			return isPlaceholder ? Engine.Grow(this, type) : null;
		}
		public Component GetComponent(string type) { return Components.FirstOrDefault(c => c.GetType().Name == type); }
		public T[] GetComponents<T>() { return Components.Where(c => c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return Components.Where(type.IsInstanceOfType).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component found = FindInChildren(type, includeInactive);
			if (found == null && isPlaceholder) found = Engine.Grow(this, type);	// grown on the object itself, which Unity searches whatever its state
			return found;
		}
		/// <summary>Depth first, the object itself first whatever its state (as Unity 5 does), then its active children.</summary>
		Component FindInChildren(Type type, bool includeInactive)
		{
			foreach (Component c in Components) if (type.IsInstanceOfType(c)) return c;
			foreach (Transform ch in _transform.Children)
			{
				if (!includeInactive && !ch.gameObject.activeInHierarchy) continue;
				Component c = ch.gameObject.FindInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(Components.Where(type.IsInstanceOfType));
			foreach (Transform ch in _transform.Children) ch.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (Transform t = _transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.Components.OfType<T>());
			return list.ToArray();
		}
		#endregion

		#region messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in Components.ToArray())
				if (c is MonoBehaviour mb && Engine.CallMessage(mb, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform ch in _transform.Children.ToArray()) ch.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			for (Transform t = _transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		#endregion

		#region find
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy || go.transform.parent != null || go.name != parts[0]) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.FindExisting(string.Join("/", parts.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			if (parts.Length == 1)
				foreach (GameObject go in Engine.LiveObjects())
					if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}
		#endregion

		internal override Object CopyObject(Transform parent) { return Engine.CopyHierarchy(this, parent); }
	}
}
