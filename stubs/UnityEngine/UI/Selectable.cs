// Stand-in for UnityEngine (not the engine): UnityEngine.UI controls. Events fire as Unity fires them: Button on click,
// Toggle and InputField when their value is set, InputField.onEndEdit when editing ends.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		[SerializeField] bool m_Interactable = true;
		public Transition transition = Transition.ColorTint;
		[SerializeField] Graphic m_TargetGraphic;
		/// <summary>
		/// Falls back to a Graphic on the same object; in Unity the getter returns only the
		/// assigned field, which the editor fills on reset.
		/// </summary>
		public Graphic targetGraphic { get { return m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); } set { m_TargetGraphic = value; } }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		protected bool isPointerDown { get; private set; }

		// false inside a CanvasGroup that blocks interaction, as in Unity
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
			}
			return true;
		}
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; }
		public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
		/// <summary>
		/// Empty here: Unity updates the selection state and runs the transition (tint, sprite swap
		/// or animation) on the target graphic; nothing changes visually.
		/// </summary>
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } set { m_OnClick = value; } }
		void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
		/// <summary>
		/// A null event counts as a left click here; Unity reads eventData.button and would throw.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition { None, Fade }
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public Graphic graphic { get; set; }
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); } set { m_OnValueChanged = value; } }

		public ToggleGroup group { get { return m_Group; } set { m_Group = value; SetToggleGroup(value, true); } }
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		protected override void OnEnable() { SetToggleGroup(m_Group, false); }
		protected override void OnDisable() { SetToggleGroup(null, false); }

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup old = m_Group;
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && newGroup != old && isOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this);
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
		/// <summary>
		/// No membership check here; Unity throws an ArgumentException when the toggle is not
		/// registered with this group.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != toggle) t.isOn = false;
		}
		public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn); }
		public void SetAllTogglesOff()
		{
			bool old = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false;
			m_AllowSwitchOff = old;
		}
	}

	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		public Text textComponent;
		public Graphic placeholder { get; set; }
		public ContentType contentType;
		public LineType lineType;
		public OnValidateInput onValidateInput;
		public bool readOnly;
		[NonSerialized] string m_OriginalText = "";
		[NonSerialized] bool m_WasCanceled;

		public SubmitEvent onEndEdit { get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); } set { m_OnValueChanged = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text.Substring(0, m_CharacterLimit); } }
		public bool isFocused { get; private set; }
		public bool multiLine { get { return lineType != LineType.SingleLine; } }

		// as Unity: a new value is cut to characterLimit, shown on the text component and reported to onValueChanged
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (!multiLine) v = v.Replace("\n", "").Replace("\r", "");
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				if (m_Text == v) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(m_Text);
			}
		}

		// Typing as the player would: each character passes onValidateInput and the limit, then onValueChanged fires.
		public void AppendText(string input)
		{
			// readOnly is not checked here, while Unity's typing path returns at once for a
			// read-only field; only onValidateInput and characterLimit filter each character.
			foreach (char ch in input)
			{
				char c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, ch) : ch;
				if (c != 0 && (m_CharacterLimit == 0 || m_Text.Length < m_CharacterLimit)) text = m_Text + c;
			}
		}

		public void ActivateInputField() { if (!isFocused && IsActive() && IsInteractable()) { isFocused = true; m_OriginalText = m_Text; m_WasCanceled = false; } }
		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			if (m_WasCanceled) text = m_OriginalText;
			onEndEdit.Invoke(m_Text);
		}
		public void CancelEdit() { m_WasCanceled = true; DeactivateInputField(); }
		public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) ActivateInputField(); }
		public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }
		protected override void OnDisable() { DeactivateInputField(); }
	}

	/// <summary>
	/// Takes no drag or scroll-wheel events and runs no inertia or elastic pass, unlike Unity's
	/// ScrollRect; the content moves only when a normalized position is set.
	/// </summary>
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public bool horizontal = true, vertical = true, inertia = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f, decelerationRate = 0.135f, scrollSensitivity = 1;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); } set { m_OnValueChanged = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public Vector2 velocity { get; set; }
		public void StopMovement() { velocity = Vector2.zero; }

		RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

		// Unity's rule on the content's bounds seen from the view (the content is a child of the view)
		float GetNormalized(int axis)
		{
			if (content == null) return 0;
			Rect v = viewRect.rect, c = ContentRect();
			float vMin = axis == 0 ? v.xMin : v.yMin, vSize = axis == 0 ? v.width : v.height;
			float cMin = axis == 0 ? c.xMin : c.yMin, cSize = axis == 0 ? c.width : c.height;
			if (cSize <= vSize) return vMin > cMin ? 1 : 0;
			return (vMin - cMin) / (cSize - vSize);
		}
		void SetNormalized(float value, int axis)
		{
			if (content == null) return;
			Rect v = viewRect.rect, c = ContentRect();
			float hidden = axis == 0 ? c.width - v.width : c.height - v.height;
			float newMin = (axis == 0 ? v.xMin : v.yMin) - value * hidden;
			Vector3 p = content.localPosition;
			float delta = newMin - (axis == 0 ? c.xMin : c.yMin);
			if (Mathf.Abs(delta) < 0.01f) return;
			if (axis == 0) p.x += delta; else p.y += delta;
			// velocity keeps its value here; Unity zeroes the moved axis's velocity when it sets
			// the content's position.
			content.localPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}
		Rect ContentRect()
		{
			Rect r = content.rect;
			Vector3 p = content.localPosition, s = content.localScale;
			return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
		}
		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
		public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); } }
	}
}
