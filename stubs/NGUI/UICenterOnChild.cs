// Stand-in for NGUI's UICenterOnChild (stubs/NGUI): sits on a grid inside a scroll view; when it
// is enabled and whenever a drag ends it springs the child nearest the view's centre to the centre,
// and calls onFinished when the spring arrives.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;

	UIScrollView mScrollView;

	void OnEnable()
	{
		mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView == null) return;
		mScrollView.onDragFinished += Recenter;
		Recenter();
	}

	void OnDisable()
	{
		if (mScrollView != null) mScrollView.onDragFinished -= Recenter;
	}

	void Recenter()
	{
		if (mScrollView == null) return;
		Transform panel = mScrollView.transform;
		UIPanel uiPanel = mScrollView.GetComponent<UIPanel>();
		Vector3 center = new Vector3(0f, 0f, 0f);
		if (uiPanel != null)
		{
			Vector4 clip = uiPanel.baseClipRegion;
			center = new Vector3(clip.x + uiPanel.clipOffset.x, clip.y + uiPanel.clipOffset.y, 0f);
		}
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (panel.InverseTransformPoint(t.position) - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = t;
			}
		}
		if (closest == null) return;
		Vector3 offset = panel.InverseTransformPoint(closest.position) - center;
		if (mScrollView.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
		if (mScrollView.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
		offset.z = 0f;
		SpringPanel.Begin(panel.gameObject, panel.localPosition - offset, 8f).onFinished = onFinished;
	}
}
