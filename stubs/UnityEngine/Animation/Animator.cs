// Stand-in for UnityEngine (not the engine): Animator without a controller. A trigger, Play or CrossFade moves
// straight to the state of that name, which counts as finished (normalizedTime 1) from the next frame on; the
// stand-in field `transitions` can chain states. No transition is ever in progress. Parameters are stored and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only the state name and whether it has finished are real here; length and speed always read
	/// 1 and loop reads false, where Unity reports the playing state's own values.
	/// </summary>
	public struct AnimatorStateInfo
	{
		readonly string m_Name;
		internal AnimatorStateInfo(string name, float normalizedTime) { m_Name = name ?? ""; this.normalizedTime = normalizedTime; }
		public float normalizedTime { get; private set; }
		public float length { get { return 1; } }
		public float speed { get { return 1; } }
		public bool loop { get { return false; } }
		public int shortNameHash { get { return Animator.StringToHash(m_Name); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_Name); } }
		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
		/// <summary>
		/// Always false here, as no state carries a tag; Unity compares the state's tag.
		/// </summary>
		public bool IsTag(string tag) { return false; }
	}

	public struct AnimatorTransitionInfo
	{
		public float normalizedTime { get { return 0; } }
		public bool anyState { get { return false; } }
		public bool IsName(string name) { return false; }
		public bool IsUserName(string name) { return false; }
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

		// Stand-in only: what a controller would add, as "State>NextState" pairs; a frame after State has
		// finished the animator enters NextState (e.g. "OpenPopup>OpenEndState").
		public string[] transitions = new string[0];
		public float speed = 1;
		public bool applyRootMotion;
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		[NonSerialized] string m_State = "";
		[NonSerialized] int m_Entered = -1;

		public static int StringToHash(string name)
		{
			// FNV-1a, fixed across runs
			uint h = 2166136261;
			foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
			lock (s_Names) s_Names[(int)h] = name;
			return (int)h;
		}
		static string NameOf(int hash) { string n; lock (s_Names) return s_Names.TryGetValue(hash, out n) ? n : hash.ToString(); }

		bool Finished { get { return m_Entered >= 0 && Time.frameCount > m_Entered && speed > 0; } }
		string Next(string state)
		{
			foreach (string t in transitions ?? new string[0])
			{
				int i = t.IndexOf('>');
				if (i > 0 && t.Substring(0, i).Trim() == state) return t.Substring(i + 1).Trim();
			}
			return null;
		}
		// moves along the configured transitions: a state shows as finished for one frame, then the next one is entered
		void Advance()
		{
			for (int guard = 0; guard < 32 && m_Entered >= 0 && Time.frameCount > m_Entered + 1 && speed > 0; guard++)
			{
				string next = Next(m_State);
				if (next == null) break;
				m_State = next;
				m_Entered += 2;
			}
		}
		void Enter(string state) { Advance(); m_State = state; m_Entered = Time.frameCount; }

		public void SetTrigger(string name) { Enter(name); }
		public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
		public void ResetTrigger(string name) { }
		public void ResetTrigger(int id) { }
		public void Play(string stateName) { Play(stateName, -1, 0); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName.StartsWith("Base Layer.")) stateName = stateName.Substring(11);
			Enter(stateName);
			// Only a normalizedTime of 1 or more has an effect, marking the state finished at
			// once; a value such as 0.5 starts it from zero, where Unity would start it halfway
			// through.
			if (normalizedTime >= 1) m_Entered = Time.frameCount - 1;
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) { Play(NameOf(stateNameHash), layer, normalizedTime); }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Advance(); return new AnimatorStateInfo(m_State, Finished ? 1 : 0); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo("", 0); }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
		public void Rebind() { m_State = ""; m_Entered = -1; m_Params.Clear(); }
		/// <summary>
		/// Any positive deltaTime marks the current state finished at once, with speed above zero,
		/// whereas Unity advances it by just that much time.
		/// </summary>
		public void Update(float deltaTime) { if (deltaTime > 0 && m_Entered >= 0) m_Entered = Math.Min(m_Entered, Time.frameCount - 1); Advance(); }

		T Get<T>(string name) { object v; return m_Params.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string name, bool value) { m_Params[name] = value; }
		public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
		public bool GetBool(string name) { return Get<bool>(name); }
		public bool GetBool(int id) { return GetBool(NameOf(id)); }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
		public int GetInteger(string name) { return Get<int>(name); }
		public int GetInteger(int id) { return GetInteger(NameOf(id)); }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
		public float GetFloat(string name) { return Get<float>(name); }
		public float GetFloat(int id) { return GetFloat(NameOf(id)); }
	}
}
