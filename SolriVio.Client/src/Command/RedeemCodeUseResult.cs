/*
 * Relays a redeem-code result to OnExecute subscribers, passing the same property-reward and
 * item-reward dictionary instances it received; nothing happens without a subscriber.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    using SolriVio.Base;

    public class RedeemCodeUseResult
    {
        public static event System.Action<RedeemErrorCode, Dictionary<RewardType, int>, Dictionary<int, int>> OnExecute;

        public static void Execute(RedeemErrorCode result, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            if (OnExecute != null)
                OnExecute(result, propRewards, itemRewards);
        }
    }
}
