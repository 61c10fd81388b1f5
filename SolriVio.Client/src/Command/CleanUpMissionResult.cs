/*
 * Static hook that relays a finished mission's number, property rewards and item rewards to
 * whatever handlers have subscribed to OnExecute.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class CleanUpMissionResult
    {
        public delegate void CleanUpMissionResultHandler(int mission, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards);
        public static event CleanUpMissionResultHandler OnExecute;

        public static void Execute(int mission, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // If nothing is subscribed, the call does nothing.
            if (OnExecute != null)
                OnExecute(mission, propRewards, itemRewards);
        }
    }
}
