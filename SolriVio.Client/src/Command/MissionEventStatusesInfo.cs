/*
 * Passes the server's map of mission event statuses, keyed by integer id, to the current
 * character's refresh method, with no checks here.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class MissionEventStatusesInfo
    {
        public MissionEventStatusesInfo() { }

        public static void Execute(Dictionary<Int32, MissionEventStatus> statuses)
        {
            GameWorld.Instance.CurrentCharacter.RefreshMissionEventStatuses(statuses);
        }
    }
}
