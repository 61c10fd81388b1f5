/*
 * Forwards a pet drop for the given UID to the current character.
 */
namespace SolriVio.Client.Command
{
    public class DropPet
    {
        public static void Execute(string petUID)
        {
            GameWorld.Instance.CurrentCharacter.DropPet(petUID);
        }
    }
}
