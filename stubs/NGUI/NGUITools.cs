// Stand-in for NGUI's NGUITools and NGUIMath (stubs/NGUI): the helpers the scripts call, with
// widget bounds worked out from each widget's width and height around its centre.
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume { get; set; } = 1f;

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>
	/// Bounds of the active widgets under trans, in trans's own space. Without widgets the bounds
	/// are empty at the origin.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(false);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in widgets)
		{
			if (!w.enabled) continue;
			Vector3 a = trans.InverseTransformPoint(w.transform.TransformPoint(new Vector3(-w.width * 0.5f, -w.height * 0.5f, 0f)));
			Vector3 b = trans.InverseTransformPoint(w.transform.TransformPoint(new Vector3(w.width * 0.5f, w.height * 0.5f, 0f)));
			Vector3 lo = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
			Vector3 hi = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
			if (!any)
			{
				min = lo;
				max = hi;
				any = true;
				continue;
			}
			min = new Vector3(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y), Mathf.Min(min.z, lo.z));
			max = new Vector3(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y), Mathf.Max(max.z, hi.z));
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
