/*
 * Holds the default animation clip frozen at FrameTime: every frame it starts the clip if needed,
 * sets its speed to zero and seeks to that time.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class FixedAnimationFrame : MonoBehaviour
	{
		public
			float FrameTime;

		void Update()
		{
			if (animation == null || animation.clip == null)
			{
				return;
			}

			AnimationClip clip = animation.clip;

			AnimationState state = animation[clip.name];

			if (!animation.IsPlaying(clip.name))
			{
				animation.Play();
			}

			state.speed = 0;
			state.time = FrameTime;
		}
	}
}
