/*
 * Converts a step's reward map into a list of Reward objects and hands that list to the current
 * character for the given mission step.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class MissionStepRewardsInfo
    {
        public static void Execute(int step, Dictionary<RewardType, int> rewards)
        {
            List<Reward> stepRewards = new List<Reward>();
            foreach (var type in rewards.Keys)
                stepRewards.Add(new Reward(type, rewards[type]));

            GameWorld.Instance.CurrentCharacter.RefreshMissionStepRewards(step, stepRewards);
        }
    }
}
