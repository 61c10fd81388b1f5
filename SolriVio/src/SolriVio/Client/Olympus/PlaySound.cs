/*
 * Plays one audio clip through AudioPlayer when enabled, optionally after a delay, or on demand
 * through Play.
 */
using System.Collections.Generic;
using UnityEngine ;
using System.Collections;

namespace SolriVio.Client.Olympus {
    public class PlaySound : MonoBehaviour
    {
	    [SerializeField] private AudioClip audioClip;
	    [SerializeField] private bool playAutomatically = true;
	    [SerializeField] private float volume = 1;
	    [SerializeField] private float delay = 0;
	    
	    /// <summary>
	    /// Marks the instances that PlaySoundController disables when its own object is disabled.
	    /// </summary>
	    public bool NeedReset;

	    void OnEnable()
	    {
		    if (playAutomatically) {
			    if (delay <= 0) {
				    Play () ;
			    } else {
				    // The delayed play never fires if the object is deactivated first, since that
				    // stops the coroutine.
				    StartCoroutine (playDelayed (delay));
			    }
		    }
	    }

	    public void Play() {
		    if (audioClip == null) {
			    return ;
		    }

		    AudioPlayer.PlaySound (audioClip, volume);
	    }
	    
	    private IEnumerator playDelayed(float delay) {
		    yield return new WaitForSeconds (delay);

		    Play () ;
	    }

    }
}
