// Stand-in for NGUI's UIWidget and UIBasicSprite (stubs/NGUI): a widget holds its colour, alpha,
// depth and size; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	[field: SerializeField]
	public Color color { get; set; } = Color.white;
	[field: SerializeField]
	public int depth { get; set; }
	[field: SerializeField]
	public int width { get; set; } = 100;
	[field: SerializeField]
	public int height { get; set; } = 100;
	[field: SerializeField]
	public Texture mainTexture { get; set; }
	[field: SerializeField]
	public Material material { get; set; }

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = Mathf.Clamp01(value); color = c; }
	}

	/// <summary>
	/// The size scaled by the widget's own local scale.
	/// </summary>
	public Vector2 localSize
	{
		get
		{
			Vector3 scale = transform.localScale;
			return new Vector2(width * scale.x, height * scale.y);
		}
	}

	/// <summary>
	/// Puts the widget on whole units; sprites and textures also take their source's size.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));
	}
}

public class UIBasicSprite : UIWidget
{
	[SerializeField]
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
