// Stands in for TextMesh Pro's UI label (TMPro.TextMeshProUGUI): keeps the text; colour comes from the UI Graphic.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : MaskableGraphic
	{
		[SerializeField] protected string m_text = "";

		public string text { get { return m_text; } set { m_text = value ?? ""; SetVerticesDirty(); } }
	}
}
