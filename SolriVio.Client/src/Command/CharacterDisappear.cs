/*
 * Hands a character's UID to the game world's CharacterDisappear when the command runs.
 */
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.Client.Command;

namespace SolriVio.Client.Command
{
	public class CharacterDisappear
	{
		public CharacterDisappear()
		{
		}

		public static void Execute(string UID, string name)
		{
			GameWorld.Instance.CharacterDisappear(UID);
		}
	}
}
