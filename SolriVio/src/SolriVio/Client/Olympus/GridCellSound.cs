/*
 * Passes the assigned clip to AudioPlayer.PlaySound when PlayFallingSound is called, and does
 * nothing if no clip is set.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class GridCellSound : MonoBehaviour
	{
		public
			AudioClip audioClip;

		public GridCellSound()
		{
		}

		public void PlayFallingSound()
		{
			if (this.audioClip == null)
				return;

			AudioPlayer.PlaySound(this.audioClip, 1f);
		}
	}
}
