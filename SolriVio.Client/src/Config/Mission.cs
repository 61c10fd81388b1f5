/*
 * Mission configuration record, marked for the Missions config table. On first read, its three
 * numeric goal codes are turned into a list of goal-type names.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 副本配置
    /// </summary>
    [ConfigClass("Missions", typeof(Mission[]))]
    public class Mission
    {
        /// <summary>
        /// 副本名字
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 副本标题
        /// </summary>
        public string Caption { get; private set; }
        /// <summary>
        /// 副本所属章节
        /// </summary>
        public int Section { get; private set; }
        /// <summary>
        /// 副本所属关卡
        /// </summary>
        public int Stage { get; private set; }
        /// <summary>
        /// 副本解锁等级
        /// </summary>
        public int UnlockLevel { get; private set; }
        /// <summary>
        /// 副本地图名
        /// </summary>
        public string MapName { get; private set; }
        /// <summary>
        /// 副本最终步骤
        /// </summary>
        public int FinalStep { get; private set; }
        /// <summary>
        /// 副本目标1
        /// </summary>
        public int Goal1 { get; private set; }
        /// <summary>
        /// 副本目标2
        /// </summary>
        public int Goal2 { get; private set; }
        /// <summary>
        /// 副本目标3
        /// </summary>
        public int Goal3 { get; private set; }
        /// <summary>
        /// 副本通关掉落
        /// </summary>
        public int[] Drop { get; private set; }
        /// <summary>
        /// 副本宝箱掉落
        /// </summary>
        public int[] ChestDrops { get; private set; }

        /// <summary>
        /// Lookup table for goal codes, where the code is used as the index: 1 maps to "CleanUp", 8
        /// to "JumpToIsland", and 0 is "None". A code above 8 makes the indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private List<string> goalType = new List<string>() { "None", "CleanUp", "NeverLose", "SeckillBoss(1)", "SeckillBoss(3)", "SeckillBoss(5)", "ZeroInjury", "ZeroInjuryInBoss", "JumpToIsland" };
        private List<string> goalAliases;
        /// <summary>
        /// Built once and cached, skipping codes of zero or below and keeping the order Goal1,
        /// Goal2, Goal3. Example: Goal1=2, Goal2=0, Goal3=6 gives ["NeverLose", "ZeroInjury"].
        /// </summary>
        public List<string> GoalAliases
        {
            get
            {
                // A non-null cache is returned as is, so the goal values are read only on the
                // first call.
                if (goalAliases != null)
                {
                    return goalAliases;
                }
                goalAliases = new List<string>();
                goalAliases = new List<string>();
                if (Goal1 > 0)
                {
                    goalAliases.Add(goalType[Goal1]);
                }
                if (Goal2 > 0)
                {
                    goalAliases.Add(goalType[Goal2]);
                }
                if (Goal3 > 0)
                {
                    goalAliases.Add(goalType[Goal3]);
                }
                return goalAliases;
            }
        }
    }
}
