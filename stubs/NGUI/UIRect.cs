// Stand-in for NGUI's UIRect, UIWidgetContainer and UIDrawCall (stubs/NGUI): the bases of widgets,
// panels, grids and bars. Anchors are not laid out; nothing is drawn, so no draw call is made.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public void ResetAndUpdateAnchors()
	{
	}
}

public abstract class UIWidgetContainer : MonoBehaviour
{
}

public class UIDrawCall
{
}
