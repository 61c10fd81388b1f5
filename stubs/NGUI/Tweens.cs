// Stand-ins for NGUI's tweens (stubs/NGUI): each moves one value of its object from `from` to `to`
// as its UITweener factor runs. Alpha and colour go to the widget or panel on the object,
// position, rotation and scale to its transform.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null) return;
		widget.color = new Color(Mathf.Lerp(from.r, to.r, factor), Mathf.Lerp(from.g, to.g, factor),
			Mathf.Lerp(from.b, to.b, factor), Mathf.Lerp(from.a, to.a, factor));
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}

/// <summary>
/// With updateTable on, a UITable above the object is repositioned as the scale changes.
/// </summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public bool updateTable = false;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
		if (!updateTable) return;
		UITable table = NGUITools.FindInParents<UITable>(gameObject);
		if (table != null) table.Reposition();
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>
/// Moves the object from the place, rotation and scale of `from` (its own at the start when
/// from is null) to those of `to`.
/// </summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool mHasStart;
	Vector3 mPos, mScale;
	Quaternion mRot;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (!mHasStart)
		{
			mHasStart = true;
			mPos = transform.position;
			mRot = transform.rotation;
			mScale = transform.localScale;
		}
		Vector3 pos = from != null ? from.position : mPos;
		Quaternion rot = from != null ? from.rotation : mRot;
		Vector3 scale = from != null ? from.localScale : mScale;
		transform.position = Vector3.Lerp(pos, to.position, factor);
		transform.rotation = Quaternion.Slerp(rot, to.rotation, factor);
		transform.localScale = Vector3.Lerp(scale, to.localScale, factor);
	}
}
