/*
 * Pushes a pet's new divinity value, found by its UID, to the current character.
 */
namespace SolriVio.Client.Command
{
    public class PetDivinityInfo
    {
        public static void Execute(string petUID, int divinity)
        {
            GameWorld.Instance.CurrentCharacter.RefreshPetDivinity(petUID, divinity);
        }
    }
}
