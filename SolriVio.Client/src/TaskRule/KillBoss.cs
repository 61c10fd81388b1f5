/*
 * Handles task rules written as KillBoss(n), where n is a mission code. The regex finds that
 * pattern anywhere in completeRule. The goal text is built by asking MissionCore for the mission's
 * name and boss step, then the boss monster's ID, and asking MonsterCore for that monster's name.
 * Each method returns false and leaves its ref argument unchanged when the rule does not match.
 */
using System;
using System.Text.RegularExpressions;
using SolriVio.Client;
namespace SolriVio.Client.TaskRule
{
    public class KillBoss : ITaskRule
    {
        private const string rulePattern = @"(KillBoss)\((\d+)\)";
        public bool ParseTaskGoal(string goalPattern, string completeRule, ref string goalStr, bool isCompleted)
        {
            Match m = Regex.Match(completeRule, rulePattern);
            if (!m.Success)
            {
                return false;
            }

            // Group 2 holds only digits, but a number too large for an int makes Convert.ToInt32
            // throw instead of returning false.
            int missionCode = Convert.ToInt32(m.Groups[2].Value);
            string missionName = MissionCore.Instance.GetMissionNameByStage( missionCode);
            int bossStep = MissionCore.Instance.GetBossStep(missionCode);
            int bossMonsterID = MissionCore.Instance.GetBossMonsterID(missionCode, bossStep);
            string bossName = MonsterCore.Instance.GetMonsterNameByID(bossMonsterID);
            // Any placeholder written as a word in braces is replaced. For example, with the
            // pattern "Kill {Monster} in {Mission}", both placeholders are filled with names, and
            // an unknown placeholder such as {Count} becomes empty.
            Regex r = new Regex(@"{\w+\}");
            goalStr = r.Replace(goalPattern, delegate(Match me)
            {
                switch (me.Value)
                {
                    case "{Mission}":
                        return missionName;
                    case "{Monster}":
                        return bossName;
                    default:
                        return string.Empty;
                }
            });
            return true;
        }

        public bool ParseTaskMissionID(string goalPattern, string completeRule, ref int taskMissionID)
        {
            Match m = Regex.Match(completeRule, rulePattern);
            if (!m.Success)
            {
                return false;
            }
            int missionCode = Convert.ToInt32(m.Groups[2].Value);
            taskMissionID = missionCode;
            return true;
        }

        public bool ParseTaskBrief(string goalPattern, string completeRule, ref string briefStr)
        {
            Match m = Regex.Match(completeRule, rulePattern);
            if (!m.Success)
            {
                return false;
            }

            // The brief is a fixed text and does not depend on the mission code.
            briefStr = "击杀Boss";
            return true;
        }

    }
}
