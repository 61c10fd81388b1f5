/*
 * Describes one elite mission stage loaded from the EliteMissions config and turns its three
 * numeric goal codes into goal name strings. Each goal code is an index into a fixed name list,
 * and GoalAliases builds the name list on first read and caches it.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("EliteMissions", typeof(EliteMission[]))]
    public class EliteMission
    {
        /// <summary>
        /// The goal code is the index: code 4 gives "SeckillBoss(3)". Index 0 ("None") is never
        /// added by GoalAliases, so usable codes run from 1 to 9. A code above 9 makes the list
        /// indexer throw.
        /// </summary>
        private List<string> goalType = new List<string>() { 
            "None", 
            "CleanUp", 
            "NeverLose", 
            "SeckillBoss(1)", 
            "SeckillBoss(3)", 
            "SeckillBoss(5)",
            "ZeroInjury",
            "ZeroInjuryInBoss",
            "JumpToIsland",
            "CompleteEliteMission"
        };

        public int Stage { get; private set; }

        public string MapName { get; private set; }

        public int[] Drop { get; private set; }

        public int Level { get; private set; }

        public float StarLevelFactor { get; private set; }

        public int SoulOfHero { get; private set; }

        public float BossAttackAdjustFactor { get; private set; }

        public float BossHpAdjustFactor { get; private set; }

        public int Goal1 { get; private set; }

        public int Goal2 { get; private set; }

        public int Goal3 { get; private set; }

        private List<string> goalAliases;
        public List<string> GoalAliases
        {
            get
            {
                // Built once and then reused, so later changes to Goal1 to Goal3 are not reflected
                // in the returned list.
                if (goalAliases != null)
                {
                    return goalAliases;
                }
                goalAliases = new List<string>();
                goalAliases = new List<string>();
                // Zero or negative codes are skipped. For example, Goal1 = 2 with the other goals
                // at 0 yields the one-element list ["NeverLose"].
                if (Goal1 > 0) { goalAliases.Add(goalType[Goal1]); }
                if (Goal2 > 0) { goalAliases.Add(goalType[Goal2]); }
                if (Goal3 > 0) { goalAliases.Add(goalType[Goal3]); }
                return goalAliases;
            }
        }
    }
}
