// Stands in for Loom, the community Unity threading snippet: RunAsync starts a real thread, QueueOnMainThread hands
// work to the main thread, where Loom's Update runs it.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
	struct DelayedQueueItem { public float time; public Action action; }

	static Loom _current;
	static int creating;
	static readonly List<Action> _actions = new List<Action>();
	static readonly List<DelayedQueueItem> _delayed = new List<DelayedQueueItem>();

	static Loom()
	{
		EngineLoop.OnReset += () => { creating = 0; lock (_actions) _actions.Clear(); lock (_delayed) _delayed.Clear(); };
	}

	// Safe from any thread: the Loom object is made on the main thread through the frame loop's queue.
	public static void Initialize()
	{
		if (_current == null && Interlocked.Exchange(ref creating, 1) == 0)
			EngineLoop.Post(() =>
			{
				if (_current == null)
				{
					var g = new GameObject("Loom");
					DontDestroyOnLoad(g);
					_current = g.AddComponent<Loom>();
				}
				creating = 0;
			});
	}

	public static void QueueOnMainThread(Action action)
	{
		QueueOnMainThread(action, 0f);
	}

	public static void QueueOnMainThread(Action action, float time)
	{
		Initialize();
		if (time != 0f)
			lock (_delayed) _delayed.Add(new DelayedQueueItem { time = Time.time + time, action = action });
		else
			lock (_actions) _actions.Add(action);
	}

	public static Thread RunAsync(Action a)
	{
		Initialize();
		var thread = new Thread(() =>
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		});
		thread.IsBackground = true;
		thread.Start();
		return thread;
	}

	void Awake()
	{
		_current = this;
	}

	void OnDestroy()
	{
		if (_current == this)
			_current = null;
	}

	void Update()
	{
		Action[] now;
		lock (_actions)
		{
			now = _actions.ToArray();
			_actions.Clear();
		}
		var due = new List<Action>();
		lock (_delayed)
		{
			for (int i = _delayed.Count - 1; i >= 0; i--)
				if (_delayed[i].time <= Time.time)
				{
					due.Insert(0, _delayed[i].action);
					_delayed.RemoveAt(i);
				}
		}
		foreach (var a in now)
			Run(a);
		foreach (var a in due)
			Run(a);
	}

	static void Run(Action a)
	{
		try { a(); }
		catch (Exception e) { Debug.LogException(e); }
	}
}
