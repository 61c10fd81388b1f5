/*
 * Hands the server's mission reward step and event item reward map to the current character for
 * refresh.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 告知客户端任务完成度奖励情况
    /// </summary>
    public class MissionEventRewardsInfo
    {
        public static void Execute(int step, Dictionary<int, int> eventItemRewards)
        {
            GameWorld.Instance.CurrentCharacter.RefreshMissionEventRewards(step, eventItemRewards);
        }
    } 
}
