/*
 * Adds a pet to the current character with its UID, template id, divinity and star level.
 */
namespace SolriVio.Client.Command
{
    public class PetInfo
    {
        public static void Execute (string uid, int id, int divinity, int starLevel)
        {
            GameWorld.Instance.CurrentCharacter.AddPet (uid, id, divinity, starLevel);
        }
    }
}
