/*
 * Passes a pet UID to the current character's PetInfoSendCompleted, with no null check guarding
 * the character.
 */
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Command
{
	public class PetInfoSendCompleted
	{
		public PetInfoSendCompleted()
		{
		}

		public static void Execute(string petUID)
		{
			GameWorld.Instance.CurrentCharacter.PetInfoSendCompleted(petUID);
		}
	}
}
