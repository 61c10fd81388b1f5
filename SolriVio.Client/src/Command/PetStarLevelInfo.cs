/*
 * Pushes a pet's new star level, looked up by its UID, onto the current character.
 */
namespace SolriVio.Client.Command
{
    public class PetStarLevelInfo
    {
        public static void Execute(string petUID, int starLevel)
        {
            GameWorld.Instance.CurrentCharacter.RefreshPetStarLevel(petUID, starLevel);
        }
    }
}
