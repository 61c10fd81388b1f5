/*
 * Raises the static OnExecute event with the source UID, the cast ID and the target UID list. When
 * there are no subscribers the call does nothing. Because the event is static, handlers stay
 * registered until they are removed.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class CombatCast
    {
        public delegate void CombatCastHandler(string sourceUID, int castID, List<string> targetUIDs);
        public static event CombatCastHandler OnExecute;

        public static void Execute(string sourceUID, int castID, List<string> targetUIDs)
        {
            if (OnExecute != null)
            {
                OnExecute(sourceUID, castID, targetUIDs);
            }
        }
    }
}
