/*
 * Tells the current character which opponent, by UID, was beaten in a challenge.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class ChallengeSucceeded
    {
        public static void Execute (string opponentUID)
        {
            GameWorld.Instance.CurrentCharacter.ChallengeSucceeded (opponentUID);
        }
    }
}
