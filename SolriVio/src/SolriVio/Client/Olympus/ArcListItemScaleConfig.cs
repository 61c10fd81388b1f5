/*
 * Holds serialized Unity values for an enlarge scale, a disappear scale and their two durations;
 * it has no logic.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class ArcListItemScaleConfig : MonoBehaviour
	{
		public Vector3 EnlargeScale = new Vector3(1.6f, 1.6f, 1.0f);
		public Vector3 DisappearScale = new Vector3(0.01f, 0.01f, 1.0f);
		public float EnlargeDuration = 0.1f;
		public float DisappearDuration = 0.1f;
	}
}
