/*
 * Computes FramesPerSec from frame count and real time across each wait of frequency seconds
 * inside an endless coroutine.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour
{
	public int FramesPerSec { get; protected set; }
	
	public float frequency = 0.5f;
    
	void Start ()
	{
	}
	
	private IEnumerator FPS ()
	{
		for (;;)
		{
			int lastFrameCount = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			
			yield return new WaitForSeconds (frequency);
			
			float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;

			// Frames divided by real seconds, rounded. Example: 30 frames over 0.5 s gives 60.
			FramesPerSec = Mathf.RoundToInt (frameCount / timeSpan);
		}
		
	}
}
