/*
 * Forwards a slave index to the current character's SlaveIsNone handler, without null checks.
 */
using SolriVio.Client.Command;

namespace SolriVio.Client.Command
{
	public class SlaveIsNone
	{
		public SlaveIsNone()
		{
		}

		public static void Execute(int slaveIndex)
		{
			GameWorld.Instance.CurrentCharacter.SlaveIsNone(slaveIndex);
		}
	}
}
