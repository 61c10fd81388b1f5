/*
 * After other updates each frame, zeroes the object's yaw while keeping its pitch and roll angles.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class FaceToCamera : MonoBehaviour
	{

		public FaceToCamera()
		{
		}

		public void LateUpdate()
		{
			Vector3 rotation = this.transform.rotation.eulerAngles;
			this.transform.rotation = Quaternion.Euler(rotation.x, 0, rotation.z);
		}

	}

}
