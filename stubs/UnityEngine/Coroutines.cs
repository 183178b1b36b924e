// Stand-in for UnityEngine (not the engine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// This stub has no fixed-step pass, so yielding this falls to the default case in Ready and
	/// resumes on the next frame's ordinary pass, as null does. Unity resumes it after the next
	/// FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => m_Predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public virtual bool isDone => m_Done;
		/// <summary>
		/// Progress here is only 0 before the operation completes and 1 after. Unity reports
		/// intermediate values while the operation loads.
		/// </summary>
		public virtual float progress => isDone ? 1 : 0;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void Complete() { m_Done = true; completed?.Invoke(this); }
	}
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> s_All = new List<Coroutine>();
		static bool s_InEndOfFrame;
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_Method;
		internal bool m_Done;
		object m_Wait;
		float m_ResumeAt;
		int m_ResumeFrame;
		bool m_EndOfFrame;
		Coroutine m_Waiter;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
			s_All.Add(c);
			c.Step();
			return c;
		}
		void Step()
		{
			bool more;
			try { more = m_Root.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (m_Done) return;
			if (!more) { Finish(); return; }
			object y = m_Root.Current;
			m_Wait = y;
			m_EndOfFrame = false;
			m_ResumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds w) m_ResumeAt = Time.time + w.m_Seconds;
			else if (y is WaitForEndOfFrame) { m_EndOfFrame = true; if (!s_InEndOfFrame) m_ResumeFrame--; }
			else if (y is IEnumerator e && !(y is CustomYieldInstruction)) m_Wait = y = Start(m_Owner, e, null);
			if (y is Coroutine child && !child.m_Done) child.m_Waiter = this;
		}
		void Finish()
		{
			Stop();
			var w = m_Waiter;
			m_Waiter = null;
			if (w != null && !w.m_Done && ReferenceEquals(w.m_Wait, this)) w.Step();
		}
		internal void Stop() { m_Done = true; s_All.Remove(this); }
		internal static void StopWhere(Predicate<Coroutine> match) { foreach (var c in s_All.ToArray()) if (match(c)) c.Stop(); }

		bool Ready(bool endOfFrame)
		{
			if (m_EndOfFrame != endOfFrame || Time.frameCount < m_ResumeFrame) return false;
			switch (m_Wait)
			{
				case WaitForSeconds _: return Time.time >= m_ResumeAt;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				case AsyncOperation op: return op.isDone;
				case Coroutine c: return c.m_Done;
				default: return true;
			}
		}
		internal static void RunPass(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			foreach (var c in s_All.ToArray())
			{
				if (c.m_Done) continue;
				bool ready;
				try { ready = c.Ready(endOfFrame); }
				catch (Exception e) { Debug.LogException(e); c.Stop(); continue; }
				if (!ready) continue;
				if (Object.IsNull(c.m_Owner)) c.Stop(); else c.Step();
			}
			s_InEndOfFrame = false;
		}
	}
}
