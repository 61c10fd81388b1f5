/*
 * Forwards the server's mission event map to the current character, which refreshes its mission
 * events.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 服务器告知客户端剩余任务事件数和已完成每日任务数
    /// </summary>
    public class MissionEventsInfo
    {
        public static void Execute(Dictionary<int, int> events)
        {
            GameWorld.Instance.CurrentCharacter.RefreshMissionEvents(events);
        }
    }
}
