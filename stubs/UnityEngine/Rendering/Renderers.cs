// Stand-in for UnityEngine (not the engine): renderers, Mesh/MeshFilter and ParticleSystem. Nothing is drawn or
// simulated; they keep their state (materials are instanced on first access as in Unity, particle play state is timed).
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Color[] m_Colors = new Color[0];
		Vector2[] m_UV = new Vector2[0];
		int[] m_Triangles = new int[0];
		// as in Unity, the arrays are handed out and taken in as copies
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])(value ?? new Color[0]).Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])(value ?? new int[0]).Clone(); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public void Clear() { m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Colors = new Color[0]; m_UV = new Vector2[0]; m_Triangles = new int[0]; }
		/// <summary>
		/// Leaves the normals as they were; Unity computes them from the vertices and triangles.
		/// </summary>
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void MarkDynamic() { }
		internal Mesh Copy() { return new Mesh { name = name, m_Vertices = m_Vertices, m_Normals = m_Normals, m_Colors = m_Colors, m_UV = m_UV, m_Triangles = m_Triangles }; }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[NonSerialized] bool m_Instanced;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }
		// the first read makes this filter's own copy, as Unity does
		public Mesh mesh
		{
			get { if (!m_Instanced && m_Mesh != null) { m_Mesh = m_Mesh.Copy(); m_Instanced = true; } return m_Mesh; }
			set { m_Mesh = value; m_Instanced = true; }
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[NonSerialized] bool m_Instanced;
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName = "Default";
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Unity means seen by some camera; here being enabled and active in the hierarchy is
		/// enough, as nothing is drawn.
		/// </summary>
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
		public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_Instanced = true; } }
		public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; m_Instanced = true; } }
		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5, startWidth = 1, endWidth = 1, minVertexDistance = 0.1f;
		public bool autodestruct, emitting = true;
		/// <summary>
		/// Stays 0, as no trail points are recorded here; Unity adds points as the object moves,
		/// and Clear only resets the count.
		/// </summary>
		public int positionCount { get; private set; }
		public void Clear() { positionCount = 0; }
	}

	public class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh;
	}

	// Plays for its duration (after startDelay) unless looping; no particles are simulated.
	public class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin, constantMax;
			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
			public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
			public float Evaluate(float time, float lerpFactor) { return mode == ParticleSystemCurveMode.Constant ? constantMax : Mathf.Lerp(constantMin, constantMax, lerpFactor); }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		[Serializable]
		public class Settings
		{
			public float duration = 5;
			public bool loop = true, playOnAwake = true;
			public MinMaxCurve startDelay, startLifetime = 5, startSpeed = 5, startSize = 1;
			public Color startColor = Color.white;
			public float simulationSpeed = 1;
			public int maxParticles = 1000;
			public bool emissionEnabled = true;
			public float rateOverTime = 10;
		}

		// a view on the system's settings, as Unity's module structs are
		public struct MainModule
		{
			readonly Settings s;
			internal MainModule(Settings s) { this.s = s; }
			public float duration { get { return s.duration; } set { s.duration = value; } }
			public bool loop { get { return s.loop; } set { s.loop = value; } }
			public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
			public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
			public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
			public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
			public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
			public Color startColor { get { return s.startColor; } set { s.startColor = value; } }
			public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
			public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
		}

		public struct EmissionModule
		{
			readonly Settings s;
			internal EmissionModule(Settings s) { this.s = s; }
			public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
			/// <summary>
			/// Only the curve's constant (its maximum) is kept, so a range set with two constants
			/// becomes a single value here, while Unity keeps the range.
			/// </summary>
			public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value.constant; } }
		}

		[SerializeField] Settings m_Settings = new Settings();
		[NonSerialized] float m_Start = -1, m_Delay, m_Created = Time.time;
		[NonSerialized] bool m_Paused, m_Begun;
		Settings S { get { return m_Settings ?? (m_Settings = new Settings()); } }
		public MainModule main { get { return new MainModule(S); } }
		public EmissionModule emission { get { return new EmissionModule(S); } }

		// playOnAwake: counts as started when the system was made (no Awake reaches engine components)
		float Start { get { if (!m_Begun) { m_Begun = true; if (S.playOnAwake) Begin(m_Created); } return m_Start; } }
		void Begin(float at) { m_Start = at; MinMaxCurve d = S.startDelay; m_Delay = d.mode == ParticleSystemCurveMode.Constant ? d.constantMax : Random.Range(d.constantMin, d.constantMax); }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (m_Paused) m_Paused = false;
			else if (!isPlaying) { m_Begun = true; Begin(Time.time); }
			if (withChildren) foreach (ParticleSystem c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			m_Begun = true; m_Start = -1; m_Paused = false;
			if (withChildren) foreach (ParticleSystem c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c.Stop(false);
		}
		public void Pause() { if (isPlaying) m_Paused = true; }
		public void Clear() { }
		public bool isPlaying { get { return Start >= 0 && !m_Paused && (S.loop || Time.time - m_Start < m_Delay + S.duration); } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }
		/// <summary>
		/// Follows isPlaying only; Unity also counts the system alive while particles it emitted
		/// still live.
		/// </summary>
		public bool IsAlive() { return isPlaying; }
		/// <summary>
		/// Keeps growing on a looping system, where Unity's time wraps within the duration.
		/// </summary>
		public float time { get { return Start < 0 ? 0 : Mathf.Max(0, Time.time - m_Start - m_Delay); } }
	}

	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
}
