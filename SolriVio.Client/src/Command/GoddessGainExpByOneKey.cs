/*
 * Publishes an array of multiple-times values and the gained experience to any subscribed Action
 * handlers.
 */
using System;

namespace SolriVio.Client.Command
{
	public class GoddessGainExpByOneKey
	{
		public static event Action<int[], int> OnExecute;

		public static void Execute(int[] allMultipleTimes, int gainedExp)
		{
			if (OnExecute != null) {
				OnExecute(allMultipleTimes, gainedExp);
			}
		}
	}
}
