/*
 * Static relay for a critical hit: Execute hands the source UID to all OnExecute subscribers and
 * is a no-op when the event has none.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 战斗暴击消息
    /// </summary>
    public class CombatCriticalHit
    {
        public delegate void CombatCriticalHitHandler(string sourceUID);
        public static event CombatCriticalHitHandler OnExecute;

        public static void Execute(string sourceUID)
        {
            if (OnExecute != null)
            {
                OnExecute(sourceUID);
            }
        }
    }
}
