/*
 * Moves the object toward a target, with speed growing linearly from initSpeed by acceleration per
 * second. FlyTo sets the target and restarts the timer.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class FlyToTarget : MonoBehaviour
	{
		public
			float       acceleration = 6f;
		public
			float       initSpeed;

		private
			Transform   target;
		private
			float       elapseTime;

		public void LateUpdate()
		{
			// FlyTo must run first, since target is read directly. Within 0.01 units the object
			// stays put and the timer pauses.
			if ((target.position - transform.position).sqrMagnitude <= 0.0001f)
			{
				return;
			}
				
			this.elapseTime += Time.deltaTime;
			float speed = this.initSpeed + this.elapseTime * this.acceleration;
			float distance = speed * Time.deltaTime;
			// A fast step stops at the target rather than passing it.
			this.transform.position = Vector3.MoveTowards(this.transform.position, target.position, distance);
		}

		public void FlyTo(Transform target)
		{
			this.target = target;
			this.elapseTime = 0;
		}

	}
}
