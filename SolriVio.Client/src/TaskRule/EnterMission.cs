/*
 * Handles task rules of the form EnterMission(n). Each method matches the complete-rule text and
 * extracts n, returning false and leaving the ref output untouched when the text does not match.
 * The goal and brief methods turn n into a name through MissionCore's stage lookup; the mission-ID
 * method returns n itself.
 */
using System;
using System.Text.RegularExpressions;
using SolriVio.Base;

namespace SolriVio.Client.TaskRule
{
    public class EnterMission : ITaskRule
    {
        /// <summary>
        /// Group 2 captures the number, so for "EnterMission(102)" it is 102. The match may sit
        /// anywhere inside the rule text.
        /// </summary>
        private const string rulePattern = @"(EnterMission)\((\d+)\)";

        public bool ParseTaskGoal(string goalPattern, string completeRule, ref string goalStr, bool isCompleted)
        {
            Match match = Regex.Match(completeRule, rulePattern);
            if (!match.Success)
                return false;
            // A digit run beyond int range makes Convert.ToInt32 throw instead of returning false.
            int stageID = Convert.ToInt32(match.Groups[2].Value);
            string missionName = MissionCore.Instance.GetMissionNameByStage(stageID);

            Regex regex = new Regex(@"{\w+\}");    //匹配模式串
            goalStr = regex.Replace(goalPattern, delegate(Match me)
            {
                switch (me.Value)
                {
                    case "{Mission}":
                        return missionName;
                    // Any brace placeholder other than {Mission} is blanked, so "Go {Mission} {X}"
                    // becomes "Go <name> ".
                    default:
                        return string.Empty;
                }
            });
            return true;
        }

        public bool ParseTaskMissionID(string goalPattern, string completeRule, ref int taskMissionID)
        {
            Match match = Regex.Match(completeRule, rulePattern);
            if (!match.Success)
                return false;
            int missionID = Convert.ToInt32(match.Groups[2].Value);
            taskMissionID = missionID;
            return true;
        }

        public bool ParseTaskBrief(string goalPattern, string completeRule, ref string briefStr)
        {
            Match match = Regex.Match(completeRule, rulePattern);
            if (!match.Success)
                return false;
            int missionID = Convert.ToInt32(match.Groups[2].Value);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionID);
            briefStr = string.Format("进入{0}", missionName);
            return true;
        }
    }
}
