// Stand-in for UnityEngine (not the engine): UnityEngine.UI graphics. Nothing is drawn (no canvas rebuild calls
// OnPopulateMesh); each graphic keeps the state the scripts set and read (text, sprite, colour, fill, material).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		readonly List<int> indices = new List<int>();
		public int currentVertCount { get { return verts.Count; } }
		public int currentIndexCount { get { return indices.Count; } }
		public void Clear() { verts.Clear(); indices.Clear(); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
		public void AddVert(UIVertex v) { verts.Add(v); }
		public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
		public void Dispose() { Clear(); }
	}

	public struct UIVertex
	{
		public Vector3 position, normal;
		public Color32 color;
		public Vector2 uv0, uv1;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public static Material defaultGraphicMaterial { get { return s_Default ?? (s_Default = new Material(Shader.Find("UI/Default"))); } }
		static Material s_Default;

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		[NonSerialized] RectTransform m_Rect;

		public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
		/// <summary>
		/// Null here; Unity's Graphic returns its shared white texture when a subclass does not
		/// override this.
		/// </summary>
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return m_Rect ?? (m_Rect = GetComponent<RectTransform>()); } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		// nothing is rebuilt: marking dirty has no effect
		public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetLayoutDirty() { }
		public virtual void SetNativeSize() { }
		// these tween the canvas renderer's colour in Unity, not the graphic's: no effect here
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }

		// The quad Unity draws by default for the graphic's rect.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField] bool m_Maskable = true;
		public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] TextAnchor m_Alignment;
		[SerializeField] bool m_RichText = true;
		[SerializeField] bool m_BestFit;
		[SerializeField] float m_LineSpacing = 1;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
		public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
		public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
		public override Texture mainTexture { get { return m_Font != null ? m_Font.material != null ? m_Font.material.mainTexture : null : null; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Type m_Type;
		[SerializeField] bool m_PreserveAspect;
		[SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] float m_FillAmount = 1;
		[SerializeField] bool m_FillClockwise = true;
		[SerializeField] int m_FillOrigin;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
		/// <summary>
		/// Unlike Unity, where overrideSprite has its own field and its getter falls back to sprite
		/// only when it is null, both properties here read and write one field, so setting an
		/// override replaces the sprite itself.
		/// </summary>
		public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
		public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
		public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
		public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
		public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
		/// <summary>
		/// Null without a sprite; Unity falls back to the material's main texture or, failing that,
		/// a white texture.
		/// </summary>
		public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }

		// the rect takes the sprite's size in pixels
		public override void SetNativeSize()
		{
			if (m_Sprite == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			// The sprite's pixel size is used as is; Unity's Image divides it by the image's
			// pixelsPerUnit before setting sizeDelta.
			rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);
		public Texture texture { get { return m_Texture; } set { m_Texture = value; SetAllDirty(); } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }
		public override Texture mainTexture { get { return m_Texture; } }
		public override void SetNativeSize()
		{
			if (m_Texture == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			// No rounding here; Unity rounds each product to whole pixels before setting
			// sizeDelta.
			rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
		}
	}

	public class Mask : UIBehaviour
	{
		[SerializeField] bool m_ShowMaskGraphic = true;
		public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
	}
}
