/*
 * Jitters this transform randomly around its start position from StartShake until StopShake, with
 * no time limit. Each frame the position is reset to the origin and a fresh random offset is
 * applied in local axes.
 */
using UnityEngine;

public class CameraShakeQuake : MonoBehaviour {
    public float amplitude = 0.2f;
    public float maxDeltaX = 0.05f;
    public float maxDeltaY = 0.05f;
    public float maxDeltaZ = 0.1f;

    float startTime;
    float elapseTime;
    bool shakeEnabled;
    Vector3 originPos;
    /// <summary>
    /// Static, so all instances draw from one generator.
    /// </summary>
    static System.Random random = new System.Random();
	// Update is called once per frame
	void Update () {
        if (!shakeEnabled)
            return;

        elapseTime = Time.time - startTime;

        float dx = GetDeltaX(elapseTime);
        float dy = GetDeltaY(elapseTime);
        float dz = GetDeltaZ(elapseTime);

        transform.position = originPos;
        transform.Translate(new Vector3(dx, dy, dz));
	}

    public void StartShake()
    {
        if (shakeEnabled)
            Reset();

        shakeEnabled = true;
        startTime = Time.time;
        originPos = transform.position;
    }

    public void StopShake()
    {
        Reset();
    }

    private float GetDeltaX(float deltaTime)
    {
        float delta = 0;
        // The offset lies between -cap and cap, where cap is min(maxDeltaX, t*amplitude); it grows
        // with time until capped, and with the defaults the 0.05 cap is reached at t=0.25 s.
        delta = ((float)random.NextDouble() * 2 - 1) * Mathf.Min(maxDeltaX, deltaTime * amplitude);

        return delta;
    }

    private float GetDeltaY(float deltaTime)
    {
        float delta = 0;
        delta = ((float)random.NextDouble() * 2 - 1) * Mathf.Min(maxDeltaY, deltaTime * amplitude);

        return delta;
    }

    private float GetDeltaZ(float deltaTime)
    {
        float delta = 0;

        // Unlike X and Y, Z is never negative: it lies between 0 and the cap.
        delta = (float)random.NextDouble() * Mathf.Min(maxDeltaZ, deltaTime * amplitude);

        return delta;
    }

    private void Reset()
    {
        shakeEnabled = false;
        transform.position = originPos;
    }
}
