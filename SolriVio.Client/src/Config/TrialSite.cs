using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 竞技场配置
    /// </summary>
    [ConfigClass]
    public class TrialSite
    {
        /// <summary>
        /// 对手数量
        /// </summary>
        public int OpponentNum { get; set; }
        /// <summary>
        /// 刷新对手消耗
        /// </summary>
        public int RefreshOpponentsMoney { get; set; }
        /// <summary>
        /// 最多可挑战次数
        /// </summary>
        public int MaxChallengeTimes { get; set; }
        /// <summary>
        /// 消除冷却消耗
        /// </summary>
        public int EliminateCoolingCost { get; set; }
    }
}
