// Stand-in for UnityEngine (not the engine): UnityEvent and UnityAction. Persistent calls (the inspector's On Click list)
// come from the plain form of a prefab or scene and run before the runtime listeners, as in Unity.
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

	// Void: no argument; EventDefined: the event's own value; Int/String/Bool: the fixed argument.
	public enum PersistentListenerMode { Void, EventDefined, Int, String, Bool }

	// One saved call: target object (remapped by Instantiate), method name, argument mode and fixed argument.
	[Serializable]
	public class PersistentCall
	{
		[SerializeField] Object m_Target;
		[SerializeField] string m_MethodName;
		[SerializeField] PersistentListenerMode m_Mode;
		[SerializeField] int m_IntArgument;
		[SerializeField] string m_StringArgument;
		[SerializeField] bool m_BoolArgument;

		internal void Invoke(object[] eventArgs)
		{
			if (Object.IsNull(m_Target) || string.IsNullOrEmpty(m_MethodName)) return;
			object[] args = m_Mode == PersistentListenerMode.Int ? new object[] { m_IntArgument } : m_Mode == PersistentListenerMode.String ? new object[] { m_StringArgument }
				: m_Mode == PersistentListenerMode.Bool ? new object[] { m_BoolArgument } : m_Mode == PersistentListenerMode.EventDefined ? eventArgs : new object[0];
			MethodInfo m = null;
			for (Type t = m_Target.GetType(); t != null && m == null; t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == m_MethodName && c.GetParameters().Length == args.Length) { m = c; break; }
			if (m == null) { Debug.LogError("Persistent call: " + m_Target.GetType().Name + " has no method " + m_MethodName + " taking " + args.Length + " argument(s)"); return; }
			try { m.Invoke(m_Target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		// runtime listeners only; not serialized, so Instantiate's copy starts without them (as in Unity)
		[NonSerialized] List<Delegate> calls;
		List<Delegate> Calls { get { return calls ?? (calls = new List<Delegate>()); } }
		public void RemoveAllListeners() { Calls.Clear(); }
		public int GetPersistentEventCount() { return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count; }
		// persistent calls first, then the runtime listeners (as Unity orders them)
		protected void InvokePersistent(params object[] args) { if (m_PersistentCalls != null) foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke(args); }
		protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
		protected void Remove(Delegate d) { Calls.Remove(d); }
		// a copy, so listeners added or removed while invoking take effect next time
		protected Delegate[] Snapshot() { return Calls.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { InvokePersistent(); foreach (UnityAction c in Snapshot()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> c in Snapshot()) c(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (UnityAction<T0, T1> c in Snapshot()) c(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); foreach (UnityAction<T0, T1, T2> c in Snapshot()) c(arg0, arg1, arg2); }
	}
}
