// Stand-in for NGUI's UIProgressBar and UISlider (stubs/NGUI): hold a value between 0 and 1.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField]
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UISlider : UIProgressBar
{
}
