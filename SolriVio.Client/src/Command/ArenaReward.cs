/*
 * Passes a dictionary of reward type to amount straight to the current character's DoArenaReward
 * handler.
 */
using SolriVio.Base;
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class ArenaReward
    {
        public static void Execute (Dictionary<RewardType, int> rewards)
        {
            GameWorld.Instance.CurrentCharacter.DoArenaReward (rewards);
        }
    }
}
