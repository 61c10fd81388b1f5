/*
 * Relays an aura-application command to any handlers subscribed to the static OnExecute event,
 * passing the source, cast ID, aura type and target list through unchanged.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Command
{
    public class CombatApplyAura
    {
        public delegate void CombatApplyAuraHandler(string sourceUID, int castID, int auraType, List<string> targetUIDs);
        public static event CombatApplyAuraHandler OnExecute;

        public static void Execute(string sourceUID, int castID, int auraType,  List<string> targetUIDs)
        {
            // With no subscribers, Execute does nothing.
            if (OnExecute != null)
            {
                OnExecute(sourceUID,castID,auraType, targetUIDs);
            }
        }
    }
}
