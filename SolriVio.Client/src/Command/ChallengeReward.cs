/*
 * Passes the blue soul amount of a challenge reward to the current character.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class ChallengeReward
    {
        public static void Execute (int blueSoul)
        {
            GameWorld.Instance.CurrentCharacter.DoChallengeReward (blueSoul);
        }
    }
}
