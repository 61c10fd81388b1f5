/*
 * Hands the server's sanctuary rewards to the current character as one dictionary, without copying
 * or checking it.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class SanctuaryReward
    {
        public static void Execute(Dictionary<RewardType, int> rewards)
        {
            // The rewards are keyed by RewardType.
            GameWorld.Instance.CurrentCharacter.DoSanctuaryReward(rewards);
        }
    }
}
