/*
 * Forwards an animation event to one registered callback. ExploreEndEvent calls it if set, and
 * each registration replaces the previous one.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class ExploreAnimationListener : MonoBehaviour
	{
		public delegate void ExploreAnimationTriggerDelegate();

		private ExploreAnimationTriggerDelegate triggerDelegate;

		public void RegisterAnimationTriggerDelegate(ExploreAnimationTriggerDelegate triggerDelegate)
		{
			this.triggerDelegate = triggerDelegate;
		}

		public void ExploreEndEvent()
		{

			if (this.triggerDelegate == null)
				return;

			this.triggerDelegate();
		}
	}

}
