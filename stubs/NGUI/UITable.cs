// Stand-in for NGUI's UITable (stubs/NGUI): places its children one after another by the size of
// the widgets under each, left to right and then down, starting a new row after `columns`
// children when that is above 0. The order is the child order or the given sorting: by name, by x
// (left first) or by y (top first).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public int columns = 0;
	public Vector2 padding = new Vector2(0f, 0f);
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
		}
		if (sorting == Sorting.Alphabetic) children = children.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
		else if (sorting == Sorting.Horizontal) children = children.OrderBy(t => t.localPosition.x).ToList();
		else if (sorting == Sorting.Vertical) children = children.OrderByDescending(t => t.localPosition.y).ToList();

		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in children)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			float left = b.min.x * scale.x, top = b.max.y * scale.y;
			t.localPosition = new Vector3(x + padding.x - left, y - padding.y - top, t.localPosition.z);
			x += b.size.x * scale.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, b.size.y * scale.y + padding.y * 2f);
			if (columns > 0 && ++col >= columns)
			{
				col = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}
