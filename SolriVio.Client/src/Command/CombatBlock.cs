/*
 * Static relay for a block event: Execute passes the source UID to every OnExecute subscriber and
 * does nothing when none are attached.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 战斗格挡消息
    /// </summary>
    public class CombatBlock
    {
        public delegate void CombatBlockHandler(string sourceUID);
        public static event CombatBlockHandler OnExecute;

        public static void Execute(string sourceUID)
        {
            if (OnExecute != null)
            {
                OnExecute(sourceUID);
            }
        }
    }
}
