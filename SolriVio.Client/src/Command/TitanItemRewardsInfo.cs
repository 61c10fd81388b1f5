using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 巨神物品奖励 S2C
    /// </summary>
    public class TitanItemRewardsInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TitanItemRewardsInfo ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="itemRewards">包含一场战斗的所有物品奖励 key：物品ID value：奖励量</param>
        public static void Execute (Dictionary<int, int> itemRewards)
        {
			// Key is the item ID and value is the amount, covering one battle.
			GameWorld.Instance.CurrentCharacter.RefreshTitanItemRewards (itemRewards);
        }
    }
}
