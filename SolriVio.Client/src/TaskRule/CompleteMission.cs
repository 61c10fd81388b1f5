/*
 * Task rule for rules like "CompleteMission(12)": it pulls out the stage number and uses it as the
 * mission ID, to fill {Mission} in the goal template, and to build a short brief. Each method
 * returns false without touching its output when the rule does not match, letting TaskCore try the
 * next rule.
 */
using System;
using System.Text.RegularExpressions;

namespace SolriVio.Client.TaskRule
{
    public class CompleteMission : ITaskRule
    {
        /// <summary>
        /// Group 2 holds the digits; the match may sit anywhere inside the rule string.
        /// </summary>
        private const string rulePattern = @"(CompleteMission)\((\d+)\)";

        public CompleteMission()
        {

        }

        public bool ParseTaskGoal(string goalPattern, string completeRule, ref string goalStr, bool isCompleted)
        {
            Match m = Regex.Match(completeRule, rulePattern);
            if (!m.Success)
                return false;

            int missionStage = Convert.ToInt32(m.Groups[2].Value);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionStage);

            // Every {word} placeholder is replaced: {Mission} by the mission name and any other by
            // an empty string, so "Clear {Mission} {Stars}" loses {Stars}.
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

            int missionStage = Convert.ToInt32(m.Groups[2].Value);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionStage);

            briefStr = string.Format("通关{0}", missionName);
            return true;
        }
    }
}
