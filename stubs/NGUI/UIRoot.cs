// Stand-in for NGUI's UIRoot and UIAnchor (stubs/NGUI): the root keeps a fixed UI height of
// manualHeight units whatever the screen's pixel height; an anchor holds its camera and offset.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight
	{
		get { return manualHeight; }
	}

	/// <summary>
	/// UI units per screen pixel for a screen of the given pixel height.
	/// </summary>
	public float GetPixelSizeAdjustment(int height)
	{
		return height > 0 ? (float)activeHeight / height : 1f;
	}
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
	public Vector2 relativeOffset = new Vector2(0f, 0f);
}
