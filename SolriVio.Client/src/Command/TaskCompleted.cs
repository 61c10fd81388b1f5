/*
 * Relays a task completion to OnTaskCompleted subscribers, passing the task ID, the reward amounts
 * by RewardType and the int-to-int soul-of-hero map unchanged; with no subscribers it does
 * nothing.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class TaskCompleted
    {
        public delegate void TaskCompletedHandler(int taskID, Dictionary<RewardType, int> bonusInfo, Dictionary<int, int> soulOfHeroInfo);

        public static event TaskCompletedHandler OnTaskCompleted;

        public static void Execute(int taskID, Dictionary<RewardType, int> bonusInfo, Dictionary<int, int> soulOfHeroInfo)
        {
            if (OnTaskCompleted != null)
            {
                OnTaskCompleted(taskID, bonusInfo, soulOfHeroInfo);
            }
        }
    }
}
