/*
 * Passes the received list of slave indexes to the current character, which refreshes its own.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
	public class CaptureSlaveIndexes
	{
		public CaptureSlaveIndexes()
		{
		}
		
		public static void Execute(List<int> slaveIndexes)
		{
			GameWorld.Instance.CurrentCharacter.RefreshSlaveIndexes(slaveIndexes);
		}
	}
}
