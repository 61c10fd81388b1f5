/*
 * Passes the property and item reward dictionaries straight to the current character's
 * elite-mission bonus handling, and does nothing else.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command {
    public class EliteMissionBonus {
        public static void Execute (Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards) {
            GameWorld.Instance.CurrentCharacter.DoEliteMissionBonus (propRewards, itemRewards);
        }
    }
}
