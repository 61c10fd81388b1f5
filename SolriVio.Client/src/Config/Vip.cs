using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// Loaded as an array of tiers, one per VIP level.
    /// </summary>
    [ConfigClass("Vips", typeof(Vip[]))]
    public class Vip
    {
        /// <summary>
        /// Vip等级
        /// </summary>
        public int VipLevel { get; set; }

        /// <summary>
        /// 最小累计充值数
        /// </summary>
        public int MinGem { get; set; }

        /// <summary>
        /// 最大累计充值数
        /// </summary>
        public int MaxGem { get; set; }

        /// <summary>
        /// 精力补充的购买次数
        /// </summary>
        public int VitalityBuyTimes { get; set; }

        /// <summary>
        /// 竞技场增加的挑战次数购买次数
        /// </summary>
        public int ArenaBuyChallengeTimes { get; set; }

        /// <summary>
        /// 试炼之地增加挑战次数购买次数
        /// </summary>
        public int TrialSiteBuyChallengeTimes { get; set; }

        /// <summary>
        /// 奴隶可以增加的次数
        /// </summary>
        public int BleedSlaveTimes { get; set; }

        /// <summary>
        /// 精英副本重置次数
        /// </summary>
        public int EliteResetTimes { get; set; }

        /// <summary>
        /// 远征大奖重置次数
        /// </summary>
        public int ExpeditionRewardTimes { get; set; }
        
        /// <summary>
        /// 商店重置次数
        /// </summary>
        public int ShopResetTimes { get; set; }

        /// <summary>
        /// 兑换金币次数
        /// </summary>
        public int ExchangeMoneyTimes { get; set; }

        /// <summary>
        /// 购买恶魔灵魂次数
        /// </summary>
        public int DemonSoulBuyTimes { get; set; }

        /// <summary>
        /// Free-form privilege names; nothing in this record checks their contents.
        /// </summary>
        public List<string> Privileges { get; set; }
    }
}
