/*
 * Keeps the camera's starting orientation and slides it to follow a target. Start records where
 * the forward ray meets the y = 0 plane, and each LateUpdate eases the position toward a point set
 * back by distance along forward from the target's look point.
 */
using UnityEngine;

public class SmoothLookatTranslate : MonoBehaviour
{

    public Transform target;
    public float damping = 6.0f;
    public float lookPointHeight = 0.56f;
    public float distance = 7f;

    private Vector3 originTargetPos;

    void Start()
    {
        Vector3 forward = transform.forward.normalized;
        float delta = -transform.position.y / forward.y;
        originTargetPos = transform.position + forward * delta;
    }

    void LateUpdate()
    {
        if (target == null)
            return;

        Vector3 forward = transform.forward.normalized;
        Vector3 initTransformPos = originTargetPos - forward * distance;

        Vector3 offset = new Vector3(0, lookPointHeight, 0);
        Vector3 lookAtPosition = target.transform.position + offset;

        // This reduces to lookAtPosition - forward * distance. For example, look point (3, 0.56,
        // 5), forward (0, -0.6, 0.8) and distance 7 give (3, 4.76, -0.6).
        Vector3 translation = initTransformPos + lookAtPosition - originTargetPos;

        if (Vector3.Distance(transform.position, translation) <= 0.000001f)
            return;

        transform.position = Vector3.Lerp(transform.position, translation, Time.deltaTime * damping);
    }
}
