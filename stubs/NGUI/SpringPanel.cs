// Stand-in for NGUI's SpringPanel (stubs/NGUI): while enabled it moves its panel's local position
// towards target each frame, shifting the panel's clipOffset the opposite way so the view window
// stays put; on arrival it stops, disables itself and calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 before = transform.localPosition;
		float t = Mathf.Clamp01(strength * Time.deltaTime);
		Vector3 after = Vector3.Lerp(before, target, t);
		bool arrived = (after - target).sqrMagnitude < 0.01f;
		if (arrived) after = target;
		Move(gameObject, after - before);
		if (!arrived) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}

	/// <summary>
	/// Moves go's content by delta; a panel on go keeps its view window in place.
	/// </summary>
	internal static void Move(GameObject go, Vector3 delta)
	{
		go.transform.localPosition = go.transform.localPosition + delta;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel == null) return;
		Vector2 offset = panel.clipOffset;
		offset.x -= delta.x;
		offset.y -= delta.y;
		panel.clipOffset = offset;
	}

	internal static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
