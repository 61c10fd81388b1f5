/*
 * Shows its game object only while the value written to CurrentValue lies from MinValue to
 * MaxValue, both ends included.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class DemonSoulNodeEffect : MonoBehaviour
	{

		private
			float currentValue;
		public
			float MinValue = 1;
		public
			float MaxValue = 15;

		public
			float CurrentValue
		{
			set
			{
				currentValue = value;
				if (currentValue >= MinValue && currentValue <= MaxValue)
				{
					gameObject.SetActive(true);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}

	}

}
