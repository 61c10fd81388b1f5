/*
 * Sends only an opponent's UID for a challenge slot index to the current character, apart from the
 * opponent's full details.
 */
namespace SolriVio.Client.Command
{
    /// <summary>
    /// A opponent character appear.
    /// </summary>
    public class ChallengeOpponentUIDInfo
    {
        public static void Execute (int characterIndex, string UID)
        {
            GameWorld.Instance.CurrentCharacter.RefreshChallengeOpponentUID (characterIndex, UID);
        }
    }
}
