/*
 * Resets the world rotation each LateUpdate, so the object stays unrotated whatever its parents
 * do.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class StatusEffect : MonoBehaviour {
    
	    // Use this for initialization
	    void Start () {
		
	    }
	
	    void LateUpdate () {
		    transform.rotation = Quaternion.identity;
	    }
    }
}
