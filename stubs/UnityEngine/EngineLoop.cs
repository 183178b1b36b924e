// Stand-in for UnityEngine (not the engine): the frame loop that drives life-cycle messages, Time and the main-thread context.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float FixedDelta;     // > 0: each frame advances Time by this; 0: by real time
		public static bool Throttle = true; // Run sleeps so frames keep pace (FixedDelta or Application.targetFrameRate, 60 if unset)
		public static event Action OnFrameStart, OnFrameEnd, OnReset;

		internal static int s_Building;
		internal static bool Building => s_Building > 0;
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<float, Object>> s_DestroyQueue = new List<KeyValuePair<float, Object>>();
		static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
		internal static Action s_SceneLoad;
		static readonly MainThreadContext s_Context = new MainThreadContext();
		internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_LastFrame;
		static bool s_QuitSent;
		internal static int s_MainThread = -1;

		internal class InvokeEntry { public MonoBehaviour target; public string method; public float time, repeat; }

		public static void Post(Action action) => s_Posted.Enqueue(action);
		internal static List<GameObject> Roots() => s_Objects.Where(g => g.transform.m_Parent == null).ToList();
		internal static void Install()
		{
			s_MainThread = Thread.CurrentThread.ManagedThreadId;
			if (SynchronizationContext.Current != s_Context) SynchronizationContext.SetSynchronizationContext(s_Context);
		}

		public static void Frame()
		{
			Install();
			double now = s_Clock.Elapsed.TotalSeconds;
			float dt = FixedDelta > 0 ? FixedDelta : Time.frameCount == 0 ? 0.02f : (float)Math.Min(now - s_LastFrame, Time.maximumDeltaTime);
			s_LastFrame = now;
			Time.Advance(dt);
			for (int n = s_Posted.Count; n > 0 && s_Posted.TryDequeue(out var a); n--)
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			Hook(OnFrameStart);
			var list = s_Behaviours.ToArray();
			foreach (var b in list)
				if (!b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled)
				{
					b.m_Started = true;
					if (Call(b, "Start") is IEnumerator r) b.StartCoroutine(r);
				}
			// The loop never sends a FixedUpdate message. Unity calls FixedUpdate on enabled
			// behaviours in steps of Time.fixedDeltaTime between frames.
			foreach (var b in list) if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Call(b, "Update");
			foreach (var i in s_Invokes.ToArray())
			{
				if (Time.time < i.time) continue;
				if (i.repeat > 0) i.time += i.repeat; else s_Invokes.Remove(i);
				if (Object.IsNull(i.target)) s_Invokes.Remove(i); else Call(i.target, i.method);
			}
			Coroutine.RunPass(false);
			foreach (var b in list) if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Call(b, "LateUpdate");
			Coroutine.RunPass(true);
			Hook(OnFrameEnd);
			for (int i = 0; i < s_DestroyQueue.Count;)
				if (s_DestroyQueue[i].Key <= Time.time) { var o = s_DestroyQueue[i].Value; s_DestroyQueue.RemoveAt(i); DestroyNow(o); }
				else i++;
			if (s_SceneLoad != null) { var load = s_SceneLoad; s_SceneLoad = null; load(); }
			Input.EndFrame();
		}

		static void Hook(Action a) { try { a?.Invoke(); } catch (Exception e) { Debug.LogException(e); } }

		public static int Run(int maxFrames, double maxSeconds)
		{
			var sw = Stopwatch.StartNew();
			int n = 0;
			while (!Application.s_QuitRequested && (maxFrames <= 0 || n < maxFrames) && (maxSeconds <= 0 || sw.Elapsed.TotalSeconds < maxSeconds))
			{
				double start = sw.Elapsed.TotalSeconds;
				Frame();
				n++;
				if (!Throttle) continue;
				double rest = (FixedDelta > 0 ? FixedDelta : 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60)) - (sw.Elapsed.TotalSeconds - start);
				if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
			if (Application.s_QuitRequested) Quit();
			return n;
		}

		public static void Pause(bool paused) { foreach (var b in s_Behaviours.ToArray()) if (b.isActiveAndEnabled) Call(b, "OnApplicationPause", paused); }
		public static void Quit()
		{
			if (s_QuitSent) return;
			s_QuitSent = true;
			foreach (var b in s_Behaviours.ToArray()) if (b.isActiveAndEnabled) Call(b, "OnApplicationQuit");
		}

		public static void Reset()
		{
			foreach (var g in Roots()) DestroyNow(g);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			Coroutine.s_All.Clear();
			while (s_Posted.TryDequeue(out _)) { }
			s_SceneLoad = null;
			s_QuitSent = false;
			Application.s_QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Resources.Clear();
			PlayerPrefs.s_Values = null;
			SceneManager.s_Active = default(Scene);
			OnReset?.Invoke();
		}

		// Messages: private or public methods found by name, most derived first, taking no or one argument.
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMessage(Type type, string name)
		{
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue((type, name), out var m)) return m;
				for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
				return s_Methods[(type, name)] = m;
			}
		}
		internal static object Call(object target, string name, object arg = null)
		{
			var m = FindMessage(target.GetType(), name);
			return m == null ? null : Invoke(target, m, arg);
		}
		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}
		internal static bool SendMessage(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				var m = FindMessage(c.GetType(), name);
				if (m != null) { any = true; Invoke(c, m, arg); }
			}
			return any;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
			s_Invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + time, repeat = repeat });

		// Life cycle
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: invalid type " + type); return null; }
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.transform is RectTransform)) ReplaceTransform(go);
				return go.transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (go.m_InWorld && c is MonoBehaviour mb)
			{
				s_Behaviours.Add(mb);
				if (go.activeInHierarchy) Awaken(mb);
			}
			return c;
		}
		static void ReplaceTransform(GameObject go)
		{
			var old = go.transform;
			var rt = new RectTransform { m_GameObject = go, m_Parent = old.m_Parent };
			rt.CopyFrom(old);
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			rt.m_Children.AddRange(old.m_Children);
			foreach (var ch in rt.m_Children) ch.m_Parent = rt;
			go.m_Components[0] = rt;
			old.m_Destroyed = true;
		}
		static void Awaken(MonoBehaviour mb)
		{
			if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
			if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) { mb.m_EnableCalled = true; Call(mb, "OnEnable"); }
		}
		// An object tree built outside the world (scene/prefab loading, Instantiate) enters it: Awake/OnEnable in tree order.
		internal static void EnterWorld(GameObject root)
		{
			var all = root.transform.GetComponentsInChildren<Transform>(true);
			foreach (var t in all)
			{
				if (t.m_GameObject.m_InWorld) continue;
				t.m_GameObject.m_InWorld = true;
				s_Objects.Add(t.m_GameObject);
				s_Behaviours.AddRange(t.m_GameObject.m_Components.OfType<MonoBehaviour>());
			}
			if (root.activeInHierarchy) Activate(root);
		}
		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (!go.m_InWorld) return;
			if (active) Activate(go); else Deactivate(go);
		}
		static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy) Awaken(mb);
			foreach (var t in go.transform.m_Children.ToArray()) Activate(t.m_GameObject);
		}
		static void Deactivate(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb)
				{
					if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
					mb.StopAllCoroutines();
				}
			foreach (var t in go.transform.m_Children.ToArray()) if (t.m_GameObject.m_ActiveSelf) Deactivate(t.m_GameObject);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.m_Awoken || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled && !mb.m_EnableCalled) { mb.m_EnableCalled = true; Call(mb, "OnEnable"); }
			else if (!mb.m_Enabled && mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
		}

		internal static void ScheduleDestroy(Object o, float t)
		{
			if (Object.IsNull(o)) return;
			s_DestroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, o));
		}
		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (o is GameObject go)
			{
				var all = go.transform.GetComponentsInChildren<Transform>(true).Select(t => t.m_GameObject).ToArray();
				var mbs = all.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToArray();
				foreach (var mb in mbs) if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
				foreach (var mb in mbs) if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
				go.transform.m_Parent?.m_Children.Remove(go.transform);
				foreach (var g in all)
				{
					s_Objects.Remove(g);
					g.m_Destroyed = true;
					foreach (var c in g.m_Components) Forget(c);
				}
				return;
			}
			if (o is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
					if (mb.m_Awoken) Call(mb, "OnDestroy");
				}
				comp.m_GameObject?.m_Components.Remove(comp);
				Forget(comp);
				return;
			}
			if (o is ScriptableObject) Call(o, "OnDestroy");
			o.m_Destroyed = true;
		}
		static void Forget(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null) s_Behaviours.Remove(mb);
			c.m_Destroyed = true;
			if (mb == null) return;
			mb.StopAllCoroutines();
			s_Invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
		}

		sealed class MainThreadContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state)
			{
				if (Thread.CurrentThread.ManagedThreadId == s_MainThread) { d(state); return; }
				using (var done = new ManualResetEventSlim())
				{
					EngineLoop.Post(() => { try { d(state); } finally { done.Set(); } });
					done.Wait();
				}
			}
			public override SynchronizationContext CreateCopy() => this;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// This is read from a stopwatch that starts when EngineLoop's static fields are
		/// initialized, and EngineLoop.Reset never restarts it. Unity counts from application
		/// start.
		/// </summary>
		public static float realtimeSinceStartup => (float)EngineLoop.s_Clock.Elapsed.TotalSeconds;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
		}
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = smoothDeltaTime = 0; frameCount = 0; timeScale = 1; }
	}
}
