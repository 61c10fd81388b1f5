/*
 * Raises OnExecute with a multiple index and gained experience; when nothing is subscribed,
 * Execute does nothing.
 */
using System;


namespace SolriVio.Client.Command
{
	public class GoddessGainExp
	{
		public static void Execute(int multipleIndex, int gainedExp)
		{
			if (OnExecute != null)
			{
				OnExecute(multipleIndex, gainedExp);
			}
		}
		
		public static event Action<int, int> OnExecute;
	}
}
