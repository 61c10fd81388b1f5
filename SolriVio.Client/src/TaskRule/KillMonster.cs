/*
 * Task rule for rules like "KillMonster(3)": the number is read as a mission stage, used as the
 * mission ID and to fill {Mission} in the goal template. The brief is fixed text with no mission
 * name. A rule that does not match leaves the output as it was and returns false.
 */
using System;
using System.Text.RegularExpressions;

namespace SolriVio.Client.TaskRule
{
    public class KillMonster : ITaskRule
    {
        private const string rulePattern = @"(KillMonster)\((\d+)\)";

        public KillMonster()
        {

        }

        public bool ParseTaskGoal(string goalPattern, string completeRule, ref string goalStr, bool isCompleted)
        {
            Match m = Regex.Match(completeRule, rulePattern);
            if (!m.Success)
                return false;

            // Digits that overflow an int make Convert.ToInt32 throw.
            int missionStage = Convert.ToInt32(m.Groups[2].Value);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionStage);

            // Only {Mission} gets content; any other {word} placeholder is removed.
            Regex regex = new Regex(@"{\w+\}");
            goalStr = regex.Replace(goalPattern, me =>
                {
                    switch (me.Value)
                    {
                        case "{Mission}":
                            return missionName;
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
                return false;

            int missionStage = Convert.ToInt32(m.Groups[2].Value);
            taskMissionID = missionStage;
            return true;
        }

        public bool ParseTaskBrief(string goalPattern, string completeRule, ref string briefStr)
        {
            Match m = Regex.Match(completeRule, rulePattern);
            if (!m.Success)
                return false;

            // Unlike CompleteMission, the brief does not depend on the stage number.
            briefStr = "击杀小怪";
            return true;
        }
    }
}
