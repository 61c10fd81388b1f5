/*
 * Turns target, or this object when target is empty, about the vertical axis as the pointer is
 * dragged sideways. Reset puts back the world rotation recorded at Awake.
 */
using UnityEngine;

/// <summary>
/// Add this script to an object to make it rotate when dragged.
/// </summary>

[AddComponentMenu("NGUI/Examples/Spin With Mouse")]
public class SpinWithMouse : MonoBehaviour
{
	public Transform target;
	public float speed = 1f;
	
	Transform mTrans;
	Quaternion originRotation;

	void Awake() 
	{ 
		mTrans = transform;

        if (target != null)
        {
			originRotation = target.rotation;
        }
		else
		{
			originRotation = mTrans.rotation;
		}
	}


	void OnDrag(Vector2 delta)
	{
		
		// Clears the click notification so the drag is not also treated as a click.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;

		if (target != null)
		{
			// Each unit of horizontal drag turns it half a degree times speed, with the sign
			// flipped: delta.x 10 at speed 1 turns it -5 degrees.
			target.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * target.localRotation;
		}
		else
		{
			mTrans.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * mTrans.localRotation;
		}
	}

	public void Reset()
	{
		if (target != null)
		{
			target.rotation = originRotation;
		}
		else
		{
			mTrans.rotation = originRotation;
		}
	}
}
