/*
 * Keeps a camera behind a target at a set pitch, yaw offset and distance, easing its heading and
 * range toward those values after other updates each frame. Awake stores the serialized settings
 * and OnEnable restores them, so changes made while enabled last only until the component is
 * enabled again. DoFollow does all the placing. LateUpdate calls it with the frame time.
 * AdjustImmediately passes a step large enough for both eases to reach their goal in one call.
 */
using UnityEngine;

public class CombatCameraLookat : MonoBehaviour
{
	public
		Transform target;
	public
		float offsetX = 0;
	public
		float offsetY = 0.4f;
	public
		float offsetZ = 0;
	public
		float pitch = 25;
	public
		float yaw = 0;
	public
		float distance = 6.5f;
	public
		float distanceDamping = 1.8f;
	public
		float rotationDamping = 2.9f;

    private float initOffsetX;
    private float initOffsetY;
    private float initOffsetZ;
    private float initPitch;
    private float initYaw;
    private float initDistance;
    private float initDistanceDamping;
    private float initRotationDamping;

	void LateUpdate()
	{
		DoFollow(Time.deltaTime);
	}

	void Awake()
	{
        initOffsetX = offsetX;
        initOffsetY = offsetY;
        initOffsetZ = offsetZ;
        initPitch = pitch;
        initYaw = yaw;
        initDistance = distance;
        initDistanceDamping = distanceDamping;
        initRotationDamping = rotationDamping;
	}

    void OnEnable()
    {
        offsetX = initOffsetX;
        offsetY = initOffsetY;
        offsetZ = initOffsetZ;
        pitch = initPitch;
        yaw = initYaw;
        distance = initDistance;
        distanceDamping = initDistanceDamping;
        rotationDamping = initRotationDamping;

        // Takes one follow step right away with the frame time, so the camera moves before the
        // first LateUpdate.
        DoFollow(Time.deltaTime);
    }

	public void AdjustImmediately()
	{
		// With the defaults 1.8 and 2.9 the step is 1/1.8 ≈ 0.556 s, giving lerp factors of 1.0
		// and about 1.61. Lerp and LerpAngle clamp these to 1, so the camera lands exactly on its
		// goal.
		DoFollow(1f / Mathf.Min(distanceDamping, rotationDamping));
	}

	void DoFollow(float deltaTime)
	{
		if (!target)
		{
			return;
		}
		// Transforms the offset from the target's local space, so the point is the target plus the
		// offset.
		Vector3 lookAt = target.transform.TransformPoint(new Vector3(offsetX, offsetY, offsetZ));
		float wantAngle = target.transform.eulerAngles.y + yaw;
		float currentAngle = transform.eulerAngles.y;
		// LerpAngle takes the short way round, so going from 350° to 10° passes through 0 rather
		// than back through 180.
		currentAngle = Mathf.LerpAngle(currentAngle, wantAngle, rotationDamping * deltaTime);
		float factDistance = distance;
		float currentDistance = Vector3.Distance(lookAt, transform.position);
		currentDistance = Mathf.Lerp(currentDistance, factDistance, distanceDamping * deltaTime);
		Quaternion rotation = Quaternion.Euler(pitch, currentAngle, 0);
		// Steps back from the look point along the pitched and yawed forward axis by the eased
		// distance.
		Vector3 wantPos = lookAt - rotation * Vector3.forward * currentDistance;
		// Moves shorter than 0.001 units (1e-6 squared) are skipped, leaving both position and
		// rotation untouched.
		if (Vector3.SqrMagnitude(transform.position - wantPos) < 0.000001f)
		{
			return;
		}
		transform.position = wantPos;
		transform.rotation = rotation;
	}

}
