using UnityEngine;

public class CameraRotateAround : MonoBehaviour
{
    public Vector3 lookPoint = Vector3.zero;
    public float speed = -10f;
	
	// Update is called once per frame
	void Update () 
    {
        // Orbits the look point around world up at speed degrees per second; the negative default
        // turns anticlockwise seen from above.
        transform.RotateAround(lookPoint, Vector3.up, speed * Time.deltaTime);
	}
}
