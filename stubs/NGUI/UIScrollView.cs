// Stand-in for NGUI's UIScrollView (stubs/NGUI): scrolls the widgets under it inside the clip
// region of the UIPanel on the same object. Drags move the content along its movement; letting go
// springs the content back within the view. Drag amounts run from 0 (left/top) to 1 (right/bottom).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public Movement movement = Movement.Horizontal;

	internal System.Action onDragFinished;

	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform); }
	}

	public bool shouldMoveHorizontally
	{
		get { return Mathf.RoundToInt(bounds.size.x - ViewSize().x) > 0; }
	}

	public bool shouldMoveVertically
	{
		get { return Mathf.RoundToInt(bounds.size.y - ViewSize().y) > 0; }
	}

	bool MovesX
	{
		get { return movement != Movement.Vertical; }
	}

	bool MovesY
	{
		get { return movement != Movement.Horizontal; }
	}

	Vector2 ViewSize()
	{
		UIPanel panel = GetComponent<UIPanel>();
		return panel != null ? panel.GetViewSize() : new Vector2(0f, 0f);
	}

	/// <summary>
	/// The centre of the view window in this object's space.
	/// </summary>
	Vector2 ViewCenter()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null) return new Vector2(0f, 0f);
		Vector4 clip = panel.baseClipRegion;
		Vector2 offset = panel.clipOffset;
		return new Vector2(clip.x + offset.x, clip.y + offset.y);
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		Vector2 view = ViewSize();
		Vector2 center = ViewCenter();
		float tx = MovesX ? Mathf.Lerp(b.min.x + view.x * 0.5f, b.max.x - view.x * 0.5f, x) : center.x;
		float ty = MovesY ? Mathf.Lerp(b.max.y - view.y * 0.5f, b.min.y + view.y * 0.5f, y) : center.y;
		SpringPanel.Move(gameObject, new Vector3(center.x - tx, center.y - ty, 0f));
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	public void Press(bool pressed)
	{
		if (pressed)
		{
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			return;
		}
		RestrictWithinBounds();
		if (onDragFinished != null) onDragFinished();
	}

	internal void Drag(Vector2 delta)
	{
		SpringPanel.Move(gameObject, new Vector3(MovesX ? delta.x : 0f, MovesY ? delta.y : 0f, 0f));
	}

	/// <summary>
	/// Springs the content back so it covers the view window, or, when smaller, lies inside it.
	/// </summary>
	void RestrictWithinBounds()
	{
		Bounds b = bounds;
		Vector2 view = ViewSize();
		Vector2 center = ViewCenter();
		float dx = MovesX ? Constrain(b.min.x, b.max.x, center.x - view.x * 0.5f, center.x + view.x * 0.5f) : 0f;
		float dy = MovesY ? Constrain(b.min.y, b.max.y, center.y - view.y * 0.5f, center.y + view.y * 0.5f) : 0f;
		if (dx == 0f && dy == 0f) return;
		SpringPanel.Begin(gameObject, transform.localPosition + new Vector3(dx, dy, 0f), 13f);
	}

	static float Constrain(float min, float max, float viewMin, float viewMax)
	{
		bool larger = max - min > viewMax - viewMin;
		if (larger ? min > viewMin : min < viewMin) return viewMin - min;
		if (larger ? max < viewMax : max > viewMax) return viewMax - max;
		return 0f;
	}
}
