// Stands in for Unity UI Extensions (UnityEngine.UI.Extensions): TextPic, FlowLayoutGroup and UI_ScrollRectOcclusion,
// called members only. Nothing is drawn, so no layout or occlusion pass runs.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	// A Text whose inline icon tags would be drawn as pictures; the text itself is all the scripts use.
	public class TextPic : Text
	{
	}

	public class FlowLayoutGroup : LayoutGroup
	{
	}

	// Hides rows scrolled out of view; with no viewport drawn every row stays as the scripts left it.
	public class UI_ScrollRectOcclusion : MonoBehaviour
	{
		public void Init()
		{
		}
	}
}
