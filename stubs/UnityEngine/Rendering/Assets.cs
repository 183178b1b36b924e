// Stand-in for UnityEngine (not the engine): art assets. Material keeps its properties, Texture2D keeps real
// pixels (LoadImage decodes PNG, EncodeToPNG writes one), Sprite/Font are plain records. Parameterless
// constructors make the blank placeholders Resources hands out for art with no file.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public Shader() { }
		/// <summary>
		/// Always hands out a new shader with the given name; Unity gives null for a name it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return Animator.StringToHash(name); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = -1;
		public Material() : this(Shader.Find("Standard")) { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) : this(source.shader) { name = source.name; renderQueue = source.renderQueue; foreach (var kv in source.props) props[kv.Key] = kv.Value; }

		T Get<T>(string n, T def) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : def; }
		/// <summary>
		/// True only for properties set on this material; Unity asks the shader, so it also reports
		/// properties that were never set.
		/// </summary>
		public bool HasProperty(string n) { return props.ContainsKey(n); }
		public void SetVector(string n, Vector4 v) { props[n] = v; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
		public void SetColor(string n, Color c) { props[n] = c; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetFloat(string n, float f) { props[n] = f; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetInt(string n, int i) { props[n] = (float)i; }
		public int GetInt(string n) { return (int)GetFloat(n); }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int anisoLevel = 1;
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		public TextureFormat format { get; private set; }
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); this.format = format; }

		public bool Resize(int w, int h) { m_Width = Math.Max(w, 0); m_Height = Math.Max(h, 0); pixels = new Color32[m_Width * m_Height]; return true; }
		/// <summary>
		/// Out-of-range coordinates are always clamped, whatever wrapMode says; Unity repeats them
		/// when wrapMode is Repeat.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels.Length == 0 ? Color.clear : (Color)pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) pixels[y * m_Width + x] = c; }
		public Color[] GetPixels() { return Array.ConvertAll(pixels, p => (Color)p); }
		public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// No frame buffer: what is read is the clear colour of the main camera (black without one).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Camera cam = Camera.main;
			Color bg = cam != null ? cam.backgroundColor : Color.black;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, bg);
		}
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }

		// PNG is decoded to pixels; for other data (JPEG) only the size is taken, as the pixels can't be read here
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w, h;
			Color32[] px = Png.Decode(data, out w, out h);
			if (px == null && !Png.JpegSize(data, out w, out h)) return false;
			Resize(w, h);
			if (px != null) pixels = px;
			return true;
		}
		public byte[] EncodeToPNG() { return Png.Encode(pixels, m_Width, m_Height); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
		public bool Create() { return true; }
		public void Release() { }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public enum SpriteMeshType { FullRect, Tight }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }
		public Vector2[] uv { get; private set; }

		// a blank placeholder: a 2x2 texture drawn whole
		public Sprite() : this(new Texture2D(), new Rect(0, 0, 2, 2), Vector2.zero, 100, Vector4.zero) { }
		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, Vector4 border)
		{
			this.texture = texture; this.rect = rect; this.pivot = pivot; this.pixelsPerUnit = pixelsPerUnit; this.border = border;
			float tw = texture != null && texture.width > 0 ? texture.width : 1, th = texture != null && texture.height > 0 ? texture.height : 1;
			// corners in Unity's full-rect order: top-left, top-right, bottom-right, bottom-left
			uv = new[] { new Vector2(rect.xMin / tw, rect.yMax / th), new Vector2(rect.xMax / tw, rect.yMax / th), new Vector2(rect.xMax / tw, rect.yMin / th), new Vector2(rect.xMin / tw, rect.yMin / th) };
		}
		// pivot is given normalised (0..1), stored in pixels as Unity does
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit, border) { name = texture != null ? texture.name : "" };
		}
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public class Font : Object
	{
		public Material material;
		public string[] fontNames = new string[0];
		public int fontSize { get; private set; }
		public bool dynamic { get { return true; } }
		public Font() { }
		public Font(string name) { this.name = name; fontNames = new[] { name }; }
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
		/// <summary>
		/// Every character counts as present here; Unity reports whether the font has a glyph for
		/// it.
		/// </summary>
		public bool HasCharacter(char c) { return true; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// Evaluated as Unity does between keys (cubic Hermite on the keys' tangents), clamped outside them.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }
		/// <summary>
		/// A key at a time already in use is added beside the old one; Unity refuses it and returns
		/// -1.
		/// </summary>
		public int AddKey(float time, float value)
		{
			var l = new List<Keyframe>(keys) { new Keyframe(time, value) };
			l.Sort((a, b) => a.time.CompareTo(b.time));
			keys = l.ToArray();
			return Array.FindIndex(keys, k => k.time == time);
		}
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}
}
