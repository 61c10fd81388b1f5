/*
 * Ties the child particle systems to this object's legacy Animation: they play while it plays and
 * stop when it doesn't. isPlaying tracks the last state set, so each switch happens once. Start
 * plays them all; without an Animation, the component disables itself on its first late update.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class EffectParticleSystem : MonoBehaviour
	{
		private
			ParticleSystem[] allPSs;
		private
			bool isPlaying;

		public void Start()
		{

			this.allPSs = this.GetComponentsInChildren<ParticleSystem>();

			foreach (ParticleSystem ps in this.allPSs)
			{
				if (ps.isPlaying) 
					continue;
				ps.Play();
			}
			this.isPlaying = true;
		}

		public void LateUpdate()
		{

			if (this.animation == null)
			{
				this.enabled = false;
				return;
			}

			if (this.animation.isPlaying)
			{
				if (this.isPlaying)
					return;
				foreach (ParticleSystem ps in this.allPSs)
				{
					if (ps.isPlaying) 
						continue;
					ps.Play();
				}
				this.isPlaying = true;
			}
			else
			{
				// To stop Auto destroy the animation effect.
				if (!this.isPlaying)
					return;
				foreach (ParticleSystem ps in this.allPSs)
				{
					if (!ps.isPlaying) 
						continue;
					ps.Stop();
				}
				this.isPlaying = false;
			}
		}
	}

}
