/*
 * Command that passes the explore event ID to the current character, together with property
 * rewards keyed by RewardType and item rewards keyed by int.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class ExploreSucceed
    {
        public static void Execute(int exploreEventID, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            GameWorld.Instance.CurrentCharacter.ExploreSucceed(exploreEventID, propRewards, itemRewards);
        }
    }
}
