// Stand-in for NGUI's EventDelegate: a call to a method on a behaviour (by name, with parameters the caller fills)
// or to a plain C# callback; lists of them are added to, set, removed from and executed.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>One argument of the method; the caller sets obj (or value) before the call.</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		public Type expectedType = typeof(void);
		[NonSerialized] object _value;
		bool _hasValue;
		public Parameter() { }
		public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
		public Parameter(object val) { value = val; }
		public object value
		{
			get
			{
				if (_hasValue) return _value;
				if (obj == null) return null;
				if (string.IsNullOrEmpty(this.field)) return obj;
				Type t = obj.GetType();
				FieldInfo f = t.GetField(this.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(obj);
				PropertyInfo p = t.GetProperty(this.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				return p?.GetValue(obj);
			}
			set { _value = value; _hasValue = true; }
		}
		public Type type { get { return expectedType; } }
	}

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Parameter[] _parameters;
	MethodInfo _method;
	Callback _callback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public Parameter[] parameters { get { if (_parameters == null) Resolve(); return _parameters ?? (_parameters = new Parameter[0]); } }
	public bool isValid { get { return _callback != null || (target != null && !string.IsNullOrEmpty(methodName)); } }
	public bool isEnabled { get { return _callback != null || (target != null && target.enabled); } }

	public void Set(Callback call)
	{
		Clear();
		if (call == null) return;
		if (call.Target is MonoBehaviour mb) { target = mb; methodName = call.Method.Name; _method = call.Method; _parameters = new Parameter[0]; }
		else _callback = call;
	}
	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		this.target = target;
		this.methodName = methodName;
		Resolve();
	}
	public void Clear() { target = null; methodName = null; _method = null; _parameters = null; _callback = null; }

	/// <summary>Finds the method on the target and makes one parameter slot per argument.</summary>
	void Resolve()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		if (_method == null || !_method.DeclaringType.IsInstanceOfType(target))
		{
			_method = null;
			for (Type t = target.GetType(); t != null && _method == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && !m.IsGenericMethodDefinition) { _method = m; break; }
		}
		if (_method == null) { Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName); return; }
		ParameterInfo[] ps = _method.GetParameters();
		if (_parameters == null || _parameters.Length != ps.Length)
		{
			var old = _parameters;
			_parameters = new Parameter[ps.Length];
			for (int i = 0; i < ps.Length; i++) _parameters[i] = old != null && i < old.Length ? old[i] : new Parameter();
		}
		for (int i = 0; i < ps.Length; i++) _parameters[i].expectedType = ps[i].ParameterType;
	}

	/// <summary>Calls the method; false when there is nothing to call.</summary>
	public bool Execute()
	{
		if (_callback != null) { _callback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		Resolve();
		if (_method == null) return false;
		object[] args = null;
		if (_parameters.Length > 0)
		{
			args = new object[_parameters.Length];
			for (int i = 0; i < args.Length; i++)
			{
				object v = _parameters[i].value;
				Type t = _parameters[i].expectedType;
				if (v == null && t.IsValueType) v = Activator.CreateInstance(t);
				else if (v is GameObject go && t != typeof(GameObject) && typeof(Component).IsAssignableFrom(t)) v = go.GetComponent(t);
				else if (v is Component c && t == typeof(GameObject)) v = c.gameObject;
				args[i] = v;
			}
		}
		try
		{
			object r = _method.Invoke(target, args);
			if (r is System.Collections.IEnumerator e) target.StartCoroutine(e);
		}
		catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
		return true;
	}

	public override string ToString() { return _callback != null ? _callback.Method.Name : target != null ? target.GetType().Name + "/" + methodName : "[delegate]"; }
	public override bool Equals(object obj)
	{
		switch (obj)
		{
			case null: return false;
			case Callback cb:
				if (cb.Equals(_callback)) return true;
				return cb.Target is MonoBehaviour mb && target == mb && methodName == cb.Method.Name;
			case EventDelegate d:
				if (d._callback != null || _callback != null) return Equals(d._callback, _callback);
				return target == d.target && methodName == d.methodName;
		}
		return false;
	}
	public override int GetHashCode() { return methodName != null ? methodName.GetHashCode() : 0; }

	/// <summary>Runs every delegate of the list; one-shot ones are removed after they run.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null || !list.Contains(d)) continue;
			if (d.oneShot) list.Remove(d);
			d.Execute();
		}
	}
	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null) foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
		return false;
	}
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var d = new EventDelegate(callback);
		list.Clear();
		list.Add(d);
		return d;
	}
	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}
	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		var nd = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(nd);
		return nd;
	}
	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}
	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(ev));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}
}
