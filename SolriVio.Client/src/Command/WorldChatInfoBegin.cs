/*
 * Calls WorldChatInfoBegin on the current character, assuming one is loaded.
 */
using SolriVio.Client.Command;

namespace SolriVio.Client.Command
{
	public class WorldChatInfoBegin
	{
		public WorldChatInfoBegin()
		{
		}

		public static void Execute()
		{
			GameWorld.Instance.CurrentCharacter.WorldChatInfoBegin();
		}
	}
}
