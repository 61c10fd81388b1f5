/*
 * Hands a mail UID, the success flag, and the property and item reward dictionaries to the current
 * character's TakeMailRewardsResult unchanged.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command {
    public class TakeMailRewardsResult {

		public TakeMailRewardsResult()
		{
		}

        public static void Execute(string uid, bool result, Dictionary<SolriVio.Base.RewardType, int> propRewards, Dictionary<int, int> itemRewards) {
			GameWorld.Instance.CurrentCharacter.TakeMailRewardsResult(uid, result, propRewards, itemRewards);
        }

    }
}
