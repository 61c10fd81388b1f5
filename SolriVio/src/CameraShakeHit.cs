/*
 * Plays a short vertical and forward jolt on this transform. StartShake records the start time and
 * position. Until shakePeriod passes, Update rebuilds the position each frame from that origin
 * plus a local-axis offset, then Reset puts the object back.
 */
using UnityEngine;

public class CameraShakeHit : MonoBehaviour {
    /// <summary>
    /// 动画总时间
    /// </summary>
    public float shakePeriod = 0.3f;
    public float amplitude = 0.1f;
    public float frequence = 3f;

    public float maxDeltaZ = 0.2f;

    float startTime;
    float elapseTime;
    bool shakeEnabled;
    Vector3 originPos;

	
    void Update () {
        if (!shakeEnabled)
            return;

        elapseTime = Time.time - startTime;
        if (elapseTime >= shakePeriod)
        {
            shakeEnabled = false;
            Reset();
            return;
        }

        float dy = GetDeltaY(elapseTime);
        float dz = GetDeltaZ(elapseTime);

        transform.position = originPos;
        transform.Translate(new Vector3(0, dy, dz));
	}

    public void StartShake()
    {
        // Restarting mid-shake first returns to the origin, so the new origin is not taken from a
        // displaced position.
        if (shakeEnabled)
            Reset();

        shakeEnabled = true;
        startTime = Time.time;
        originPos = transform.position;
    }

    private float GetDeltaY(float deltaTime)
    {
        float delta = 0;
        // Gives frequence full sine cycles over the period, scaled by 1-(t/T)^2 so the motion
        // fades to zero at the end.
        float omega = 2 * Mathf.PI * frequence * deltaTime / shakePeriod;
        delta = amplitude * (1 - Mathf.Pow( deltaTime / shakePeriod, 2)) * Mathf.Sin(omega);

        return delta;
    }

    private float GetDeltaZ(float deltaTime)
    {
        float delta = 0;
        float halfPeriod = shakePeriod / 2;
        // Triangle ramp: 0 at the start, maxDeltaZ at half the period, 0 at the end; with the
        // defaults, t=0.15 gives 0.2.
        if (deltaTime <= halfPeriod)
        {
            delta = maxDeltaZ / halfPeriod * deltaTime;
        }
        else
        {
            delta = 2 * maxDeltaZ - maxDeltaZ / halfPeriod * deltaTime;
        }

        return delta;
    }

    private void Reset()
    {
        shakeEnabled = false;
        transform.position = originPos;
    }
}
