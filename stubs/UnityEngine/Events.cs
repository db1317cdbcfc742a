// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent, whose listeners are called by Invoke: the
// persistent ones (the editor's wiring, which the start adds with AddPersistentListener) first, then those added in code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		/// <summary>Wires a target's method as the editor's inspector does.</summary>
		public void AddPersistentListener(Object target, string methodName) { m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName }); }
		protected void InvokePersistent(params object[] args)
		{
			foreach (PersistentCall c in m_PersistentCalls.ToArray())
			{
				if (c.target == null) continue;
				MethodInfo m = c.target.GetType().GetMethod(c.methodName, BindingFlags.Instance | BindingFlags.Public, null, Array.ConvertAll(args, a => a?.GetType() ?? typeof(object)), null)
					?? c.target.GetType().GetMethod(c.methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
				m?.Invoke(c.target, m.GetParameters().Length == 0 ? null : args);
			}
		}
		protected readonly List<Delegate> _listeners = new List<Delegate>();
		protected void Add(Delegate d) { if (d != null) _listeners.Add(d); }
		protected void Remove(Delegate d) { int i = _listeners.LastIndexOf(d); if (i >= 0) _listeners.RemoveAt(i); }
		protected Delegate[] Snapshot() => _listeners.ToArray();
		public void RemoveAllListeners() => _listeners.Clear();
		public int listenerCount => _listeners.Count;
		public int GetPersistentEventCount() => m_PersistentCalls.Count;
		public string GetPersistentMethodName(int index) => m_PersistentCalls[index].methodName;
		public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;
		public override string ToString() => base.ToString() + " " + GetType().FullName;
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { InvokePersistent(); foreach (UnityAction a in Snapshot()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); foreach (UnityAction<T0, T1, T2> a in Snapshot()) a(arg0, arg1, arg2); }
	}
}
