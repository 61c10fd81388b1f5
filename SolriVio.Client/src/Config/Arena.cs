/*
 * Holds arena settings read from configuration: the number of opponents offered, daily challenge
 * limits, the gem costs of clearing cooldown and buying extra challenges, and the base rewards of
 * a winning streak. Each value is a plain int behind a public getter and setter with no range
 * checks. Any limits must therefore be enforced wherever the values are read.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// ConfigClass is applied here with no arguments, whereas the Goddess and MissionGoalType
    /// configs name a collection and an array type.
    /// </summary>
    [ConfigClass]
    public class Arena
    {
        private int opponentNum;
        /// <summary> 可供挑战的精灵数量 </summary>
        public int OpponentNum { get { return this.opponentNum; } set { this.opponentNum = value; } }

        private int maxChallengeTimes;
        /// <summary> 初始挑战次数/天，系统可以修改 </summary>
        public int MaxChallengeTimes { get { return this.maxChallengeTimes; } set { this.maxChallengeTimes = value; } }

        private int eliminateCoolingCost;
        /// <summary> 消除冷却这费用/分钟 </summary>
        public int EliminateCoolingCost { get { return this.eliminateCoolingCost; } set { this.eliminateCoolingCost = value; } }

        private int buyChallengeTimeCost;
        /// <summary>  购买挑战次数费用(Gem)
        /// 初始购买挑战次数费用
        /// 初始价格，只有挑战次数达到用户总次数才产生购买挑战次数的费用增加
        /// （初始总次数 + 3 * 用户VIP等级 + 用户购买总次数 - 用户当前剩余的总次数）/1 * BC + ADDGEM
        /// </summary>
        public int BuyChallengeTimeCost { get { return this.buyChallengeTimeCost; } set { this.buyChallengeTimeCost = value; } }

        private int addGem;
        /// <summary> 附加的元石 </summary>
        public int AddGem { get { return this.addGem; } set { this.addGem = value; } }

        private int buyChallengeTimeMaxCost;
        /// <summary>  购买挑战次数最大上限, 公式中不会再增加了 </summary>
        public int BuyChallengeTimeMaxCost { get { return this.buyChallengeTimeMaxCost; } set { this.buyChallengeTimeMaxCost = value; } }

        /// <summary>
        /// The four WinningStreakInitReward values follow one pattern, a base amount each of gems,
        /// money, honor and exploit, and nothing here links them to each other.
        /// </summary>
        private int winningStreakInitRewardGem;
        /// <summary> 点击扫荡按钮后，玩家基础奖励元石的数量 </summary>
        public int WinningStreakInitRewardGem { get { return this.winningStreakInitRewardGem; } set { this.winningStreakInitRewardGem = value; } }

        private int winningStreakInitRewardMoney;
        /// <summary> 点击扫荡按钮后，玩家基础奖励金钱 </summary>
        public int WinningStreakInitRewardMoney { get { return this.winningStreakInitRewardMoney; } set { this.winningStreakInitRewardMoney = value; } }

        private int winningStreakInitRewardHonor;
        /// <summary> 点击扫荡按钮后，玩家基础奖励荣誉的数量 </summary>
        public int WinningStreakInitRewardHonor { get { return this.winningStreakInitRewardHonor; } set { this.winningStreakInitRewardHonor = value; } }

        private int winningStreakInitRewardExploit;
        /// <summary> 点击扫荡按钮后，玩家基础奖励功勋的数量 </summary>
        public int WinningStreakInitRewardExploit { get { return this.winningStreakInitRewardExploit; } set { this.winningStreakInitRewardExploit = value; } }
    }
}
