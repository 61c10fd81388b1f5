/*
 * Pairs a reward type with an amount that starts at the given value, 0 if omitted, and then
 * accumulates.
 */
using System;

namespace SolriVio.Base
{
    //奖励类
    //奖励项包括类型和数量
    public class Reward
    {
        //奖励类型
        public RewardType Type;
        //奖励数量
        public int Amount;

        /// <summary>
        /// 构造方法，数量默认为0
        /// </summary>
        public Reward(RewardType type, int amount = 0)
        {
            this.Type = type;
            this.Amount = amount;
        }

        //增加Amount属性
        public void AddAmount(int amount)
        {
            // No bound is checked: a negative argument lowers the amount.
            this.Amount += amount;
        }
    }
}
