/*
 * Collects in Awake the PlaySound components below it that are flagged NeedReset, including
 * inactive ones. On disable, it stops AudioPlayer sound and disables those components, so they
 * replay only when enabled again.
 */
using System.Collections.Generic;
using UnityEngine ;

namespace SolriVio.Client.Olympus {
    public class PlaySoundController : MonoBehaviour
    {
	    private List<PlaySound> compsPlaySound ;

	    void Awake ()
	    {
		    collect () ;
	    }

	    void OnDisable() {
		    StopSound () ;
		    DisablePlaySounds () ;
	    }

	    public void StopSound() {
		    AudioPlayer.StopSound () ;
	    }

	    public void DisablePlaySounds() {
		    foreach (var playSound in compsPlaySound) {
			    playSound.enabled = false ;
		    }
	    }
	    
	    private void collect()
	    {
		    compsPlaySound = new List<PlaySound> () ;

		    PlaySound[] array = gameObject.GetComponentsInChildren<PlaySound> (true) ;
		
		    foreach (var comp in array)
		    {
			    if (comp.NeedReset) {
				    compsPlaySound.Add (comp) ;
			    }
		    }
	    }
    }
}
