/*
 * Scales and shifts a formation's cell grid when the screen is not 16:9, moving it by the same
 * offset in opposite directions for the two sides.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class FormationCellsAdapter: MonoBehaviour
	{
		private const float aspect_16_9 = 16.0f / 9.0f;

		public enum AdapterMode
		{
			None = 0,
			Attacker = 1,
			Defender = 2,
		}

		public void Adapt(AdapterMode mode)
		{
			float aspect = (float)Screen.width / Screen.height;
			if (Mathf.Abs(aspect - aspect_16_9) <= 0.01f) //比较16:9 有点误差
				return;
			if (mode == AdapterMode.None)
				return;

			// Scale factor for a 4:3 screen: ratio 1.333/1.778 = 0.75, so 1 - 0.25/2 = 0.875; it
			// multiplies the current scale.
			transform.localScale *= 1.0f - (1f - aspect / aspect_16_9) / 2f;
			Vector3 position = transform.position;
			// For 4:3 the offset is 0.25 × 0.8 × 4.8 × 0.5 = 0.48; a wider screen gives a negative
			// offset.
			float xOffset = (1.0f - aspect / aspect_16_9) * 0.8f * 4.8f * 0.5f;
			position.x += mode == AdapterMode.Attacker ? xOffset : -xOffset;
			transform.position = position;
		}
	}
}
