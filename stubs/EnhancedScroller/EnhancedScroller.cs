// Stands in for EnhancedScroller (Echo17, namespace EnhancedUI.EnhancedScroller): a list view asking its delegate
// for cells and recycling them. Called members only; every cell is created (no viewport culling).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);
		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}

	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public string cellIdentifier;
		[System.NonSerialized] public int cellIndex;
		[System.NonSerialized] public int dataIndex;
	}

	public class EnhancedScroller : MonoBehaviour
	{
		readonly List<EnhancedScrollerCellView> activeCells = new List<EnhancedScrollerCellView>();
		readonly List<EnhancedScrollerCellView> recycledCells = new List<EnhancedScrollerCellView>();

		public IEnhancedScrollerDelegate Delegate { get; set; }

		// Cells go under the ScrollRect's content when there is one, else under the scroller itself.
		Transform Container
		{
			get
			{
				var scrollRect = GetComponent<ScrollRect>();
				return scrollRect != null && scrollRect.content != null ? scrollRect.content : transform;
			}
		}

		// Recycles the shown cells, then asks the delegate for the count, sizes and cells, stacking them downward.
		public void ReloadData(float scrollPositionFactor = 0)
		{
			foreach (var cell in activeCells)
			{
				if (cell == null)
					continue;
				cell.gameObject.SetActive(false);
				cell.dataIndex = cell.cellIndex = -1;
				recycledCells.Add(cell);
			}
			activeCells.Clear();
			if (Delegate == null)
				return;
			int count = Delegate.GetNumberOfCells(this);
			float offset = 0;
			for (int i = 0; i < count; i++)
			{
				float size = Delegate.GetCellViewSize(this, i);
				var cell = Delegate.GetCellView(this, i, i);
				cell.dataIndex = i;
				cell.cellIndex = i;
				cell.transform.SetParent(Container, false);
				cell.transform.localPosition = new Vector3(0, -offset, 0);
				cell.gameObject.SetActive(true);
				activeCells.Add(cell);
				offset += size;
			}
		}

		// A recycled cell with the prefab's identifier, or a new copy of the prefab.
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			recycledCells.RemoveAll(c => c == null);
			var cell = recycledCells.Find(c => c.cellIdentifier == cellPrefab.cellIdentifier);
			if (cell != null)
			{
				recycledCells.Remove(cell);
				return cell;
			}
			cell = Instantiate(cellPrefab.gameObject).GetComponent<EnhancedScrollerCellView>();
			cell.transform.SetParent(Container, false);
			cell.transform.localPosition = Vector3.zero;
			cell.transform.localRotation = Quaternion.identity;
			return cell;
		}
	}
}
