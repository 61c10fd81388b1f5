using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary> A character UID info. </summary>
    public class CharacterUIDInfo
    {
        public static void Execute (string UID)
        {
            // Handled by GameWorld, not by the current character.
            GameWorld.Instance.CharacterUIDInfo (UID);
        }
    }
}
