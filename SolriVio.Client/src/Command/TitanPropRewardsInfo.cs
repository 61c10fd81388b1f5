using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 巨神道具奖励 S2C
    /// </summary>
    public class TitanPropRewardsInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TitanPropRewardsInfo ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="propRewards">包含一场战斗的所有财产道具奖励 key：财产类型 value：奖励量</param>
        public static void Execute (Dictionary<RewardType, int> propRewards)
        {
			// Key is the property reward type and value is the amount, covering one battle.
			GameWorld.Instance.CurrentCharacter.RefreshTitanPropRewards (propRewards);
        }
    }
}
