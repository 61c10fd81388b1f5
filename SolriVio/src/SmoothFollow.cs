/*
 * Keeps the camera behind and above a target at a fixed pitch, easing its distance and yaw toward
 * the configured values each LateUpdate, with yaw driven by device tilt. doFollow caches the last
 * parameters and target position, so it can skip work once the camera has settled and nothing has
 * changed. When the camera stops moving, it fires MoveFinished once and then clears it.
 * CheckFollowBoundary clamps the followed point to followTargetRect, whose y range maps to world
 * z.
 */
using System;
using UnityEngine;

/// <summary>
/// 主镜头跟随玩家，有缓动效果
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    private const float SmallestFloat = 1e-06f;

    public float lookPointHeight = 0.4f;
    public float lookAngle = 25f;
    public float distance = 6.5f;

    public Transform target;

    public float distanceDamping = 1.8f;
    public float rotationDamping = 2.9f;

    /// <summary>
    /// Set through SetEnabled. When false, LateUpdate does nothing, but AdjustImmediately still
    /// moves the camera.
    /// </summary>
    private bool _shouldEnable = true;
    /// <summary>
    /// 注视的角度
    /// </summary>
    public float rotationAngle;

    public int maxGyroAngle = 30;

    private float lastLookPointHeight;
    private float lastlookAngle;
    private float lastDistance;
    private float lastRotationAngle;

    /// <summary>
    /// 参数是否发生了变化
    /// </summary>
    private bool parameterChanged;

    /// <summary>
    /// 是否锁定视角，如果是则不再缓动 
    /// </summary>
    public bool lockView = false;
    [HideInInspector]
    public Rect followTargetRect;

    public event Action MoveFinished;
    /// <summary>
    /// True when the last doFollow moved the camera. Starting true keeps the first call off the
    /// early-exit path.
    /// </summary>
    private bool _cameraPosUpdated = true;

    public Vector3 ConstrainedTargetPos { get; private set; }
    private Vector3 _lastTargetPos;

    void Awake()
    {
        lastLookPointHeight = lookPointHeight;
        lastlookAngle = lookAngle;
        lastDistance = distance;
        lastRotationAngle = rotationAngle;
    }

    void OnEnable()
    {
        _lastTargetPos = new Vector3(-1, -1, -1);
    }

    void LateUpdate()
    {
        if (!_shouldEnable)
        {
            return;
        }

        // Tilt sets the yaw directly: an x acceleration of 0.5 with maxGyroAngle 30 gives 15
        // degrees.
        rotationAngle = Input.acceleration.x * maxGyroAngle;
        doFollow(Time.deltaTime);
    }

    public void AdjustImmediately()
    {
        // Uses one step of 1/min(damping), so both lerp factors reach at least 1 and both snap:
        // with 1.8 and 2.9 the rotation factor is about 1.6, and LerpAngle clamps it to 1.
        doFollow(1f / Mathf.Min(distanceDamping, rotationDamping));
    }

    private void doFollow(float deltaTime)
    {
        if (lockView) { return; }

        if (!target)
        {
            return;
        }

        parameterChanged = true;

        if (Mathf.Abs(lastLookPointHeight - lookPointHeight) < SmallestFloat &&
            Mathf.Abs(lastlookAngle - lookAngle) < SmallestFloat &&
            Mathf.Abs(lastDistance - distance) < SmallestFloat &&
            Mathf.Abs(lastRotationAngle - rotationAngle) < SmallestFloat)
        {
            parameterChanged = false;
        }

        if (parameterChanged)
        {
            UpdateCachedParameters();
        }

        // Exits early only when the camera did not move last time, the target has not moved and no
        // parameter changed.
        if (!_cameraPosUpdated &&
            Vector3.SqrMagnitude(target.position - _lastTargetPos) < SmallestFloat &&
            !parameterChanged)
        {
            return;
        }

        ConstrainedTargetPos = CheckFollowBoundary(target, followTargetRect);

        Vector3 tempTargetPos = ConstrainedTargetPos;
        tempTargetPos.y += lookPointHeight;

        //自由视角
        float targetRotationAngle = rotationAngle;

        float currentAngle = transform.eulerAngles.y;

        currentAngle = Mathf.LerpAngle(currentAngle, targetRotationAngle, rotationDamping * deltaTime);

        float targetDistance = distance;
        float currentDistance = Vector3.Distance(tempTargetPos, transform.position);
        // Eases from the current camera-to-look-point length. At 60 fps with damping 1.8, each
        // step covers 3% of the gap.
        currentDistance = Mathf.Lerp(currentDistance, targetDistance, distanceDamping * deltaTime);

        Quaternion currentRotation = Quaternion.Euler(lookAngle, currentAngle, 0);

        // Places the camera currentDistance back along the pitched and yawed forward vector from
        // the raised look point, so it always faces that point.
        Vector3 tempPos = tempTargetPos - currentRotation * Vector3.forward * currentDistance;

        // A move of under 1e-6 squared counts as settled: the transform is left alone and
        // MoveFinished fires, then is cleared, so each subscription runs once.
        if (Vector3.SqrMagnitude(transform.position - tempPos) > SmallestFloat)
        {
            transform.position = tempPos;
            transform.rotation = currentRotation;

            _cameraPosUpdated = true;
        }
        else
        {
            _cameraPosUpdated = false;

            if (MoveFinished != null)
            {
                MoveFinished();
                MoveFinished = null;
            }
        }

        _lastTargetPos = target.position;
    }

    private void UpdateCachedParameters()
    {
        lastLookPointHeight = lookPointHeight;
        lastlookAngle = lookAngle;
        lastDistance = distance;
        lastRotationAngle = rotationAngle;
    }

    public static Vector3 CheckFollowBoundary(Transform target, Rect followTargetRect)
    {
        if (!target)
        {
            return Vector3.zero;
        }

        Vector3 resultPos = target.position;
        // Returns the raw position when xMin exceeds xMax or yMax exceeds yMin. The z bounds
        // therefore use yMax as the lower limit and yMin as the upper one.
        if (followTargetRect.xMin > followTargetRect.xMax ||
            followTargetRect.yMax > followTargetRect.yMin)
        {
            return resultPos;
        }

        // An axis whose two bounds are both zero is left unclamped, so a default all-zero Rect
        // imposes no limits.
        if (!(Mathf.Abs(followTargetRect.xMin) < SmallestFloat) || !(Mathf.Abs(followTargetRect.xMax) < SmallestFloat))
        {
            resultPos.x = Mathf.Clamp(target.position.x, followTargetRect.xMin, followTargetRect.xMax);
        }

        if (!(Mathf.Abs(followTargetRect.yMax) < SmallestFloat) || !(Mathf.Abs(followTargetRect.yMin) < SmallestFloat))
        {
            resultPos.z = Mathf.Clamp(target.position.z, followTargetRect.yMax, followTargetRect.yMin);
        }

        return resultPos;
    }

    public void SetEnabled(bool enabled)
    {
        _shouldEnable = enabled;
    }
}
