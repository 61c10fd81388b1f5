// Stand-in for NGUI's UIFollowTarget (stubs/NGUI), with the project's FollowTarget(target, offset):
// each frame the object is put over its target, offset in its parent's units. A target inside the
// UI is followed directly; a scene object is carried through the main camera and the UI camera.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;

	Vector3 mOffset;

	/// <summary>
	/// Follows target from now on; a null target stops following.
	/// </summary>
	public void FollowTarget(GameObject target, Vector3 offset)
	{
		this.target = target != null ? target.transform : null;
		mOffset = offset;
		enabled = target != null;
		LateUpdate();
	}

	void LateUpdate()
	{
		if (target == null) return;
		Vector3 pos = target.position;
		if (NGUITools.FindInParents<UIRoot>(target.gameObject) == null)
		{
			Camera ui = UICamera.mainCamera;
			if (Camera.main != null && ui != null) pos = ui.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(pos));
		}
		if (transform.parent != null) pos = transform.parent.InverseTransformPoint(pos);
		pos.z = 0f;
		transform.localPosition = pos + mOffset;
	}
}
