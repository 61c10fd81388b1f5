/*
 * Hands the int-keyed map of statuses unchanged to the current character's
 * RefreshTitanEventStatuses.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Command
{
    public class TitanEventStatusesInfo
    {
        public static void Execute(Dictionary<int, MissionEventStatus> statuses)
        {
            GameWorld.Instance.CurrentCharacter.RefreshTitanEventStatuses(statuses);
        }
    }
}
