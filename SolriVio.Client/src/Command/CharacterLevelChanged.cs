/*
 * Pushes a new level value to the current character through RefreshLevel.
 */
namespace SolriVio.Client.Command
{
    /// <summary> character level changed.</summary>
    public class CharacterLevelChanged
    {
        public static void Execute (int newLevel)
        {
            GameWorld.Instance.CurrentCharacter.RefreshLevel (newLevel);
        }
    }
}
