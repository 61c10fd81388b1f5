// Stand-in for NGUI's UIPanel (stubs/NGUI): holds its depth, alpha, render queue and clipping
// values. The clip region is given by its centre (x, y) and size (z, w) in the panel's space, and
// clipOffset moves it. Nothing is drawn, so drawCalls stays empty.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue
	{
		Automatic,
		StartAt,
	}

	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	public List<UIDrawCall> drawCalls = new List<UIDrawCall>();

	[SerializeField]
	float mAlpha = 1f;

	[field: SerializeField]
	public int depth { get; set; }
	[field: SerializeField]
	public Vector2 clipOffset { get; set; }
	[field: SerializeField]
	public Vector4 baseClipRegion { get; set; } = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector2 GetViewSize()
	{
		Vector4 clip = baseClipRegion;
		return new Vector2(clip.z, clip.w);
	}
}
