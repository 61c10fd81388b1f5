/*
 * Single god-trial config object read by GodTrialCore.Init. It holds the challenge count, monster
 * level, map name, vitality cost and per-goddess monster groups.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass]
    public class GodTrialCommon
    {
        /// <summary>
        /// 神迹挑战挑战剩余次数
        /// </summary>
        public int GodTrialChallengeTimes { get; set; }
        /// <summary>
        /// 怪物等级
        /// </summary>
        public int MonsterLv { get; set; }
        /// <summary>
        /// 神迹使用的地图名称
        /// </summary>
        public string MapName { get; set; }

        /// <summary>
        /// 不同女神对应的怪物组
        /// </summary>
        public List<GodTrialGodessInfo> MonsterGroups { get; set; }
        
        /// <summary>
        /// 消耗精力
        /// </summary>
        public int VitalityCost { get; set; }
    }

    /// <summary>
    /// Links one goddess id to one monster group; GodTrialCore keeps only the first entry for each
    /// goddess id.
    /// </summary>
    public class GodTrialGodessInfo
    {
        public int GoddessId { get; set; }

        public int MonsterGroup { get; set; }
    }
}
