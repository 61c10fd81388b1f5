/*
 * Places a camera at a fixed pitch and yaw from a point offset from the target, easing only its
 * distance each frame. SetEnabled pauses the per-frame follow without disabling the component.
 */
using UnityEngine;

public class GUIAnimationCamera : MonoBehaviour
{
	public
		Transform target;
	public
		float upDownOffset = 0.64F;
	public
		float leftRightOffset = -0.415F;
	public
		float frontBackOffset;
	public
		float pitchAngle;
	public
		float yawAngle;
	public
		float distance    = 3.2f;
	public
		float distanceDamping = 100f;

	private bool _shouldEnable = true;

	void LateUpdate()
	{
		if (!_shouldEnable)
		{
			return;
		}
		DoFollow(Time.deltaTime);
	}

	public void AdjustImmediately()
	{
		// With the default damping of 100 the step is 0.01 s, which makes the lerp factor exactly
		// 1, so the distance reaches its goal in one call. This runs even while paused by
		// SetEnabled.
		DoFollow(1F / distanceDamping);
	}

	public void SetEnabled(bool enabled)
	{
		_shouldEnable = enabled;
	}

	void DoFollow(float deltaTime)
	{
		if (!target)
		{
			return;
		}
		Vector3 lookAt = target.transform.position;
		// Offsets are added along world axes, so they ignore the target's rotation.
		lookAt.x += leftRightOffset;
		lookAt.y += upDownOffset;
		lookAt.z += frontBackOffset;
		float factDistance = distance;
		float currentDistance = Vector3.Distance(lookAt, this.transform.position);
		currentDistance = Mathf.Lerp(currentDistance, factDistance, distanceDamping * deltaTime);
		Quaternion rotation = Quaternion.Euler(pitchAngle, yawAngle, 0);
		Vector3 wantPos = lookAt - rotation * Vector3.forward * currentDistance;
		if (Vector3.SqrMagnitude(transform.position - wantPos) > 0.000001F)
		{
			transform.position = wantPos;
			transform.rotation = rotation;
		}
	}
}
