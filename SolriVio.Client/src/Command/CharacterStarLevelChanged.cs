/*
 * Forwards a new star level to the current character so it can refresh its star-level state.
 */
namespace SolriVio.Client.Command
{
    public class CharacterStarLevelChanged
    {
        public CharacterStarLevelChanged() { }

        public static void Execute(int newStarLevel)
        {
            GameWorld.Instance.CurrentCharacter.RefreshStarLevel(newStarLevel);
        }
    }
}
