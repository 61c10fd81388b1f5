/*
 * Static relay for a dodge: Execute forwards the source UID and the dodge position array, as
 * given, to OnExecute subscribers, or does nothing without subscribers.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 战斗闪避消息
    /// </summary>
    public class CombatDodge
    {
        public delegate void CombatDodgeHandler(string sourceUID, float[] dodgePosition);
        public static event CombatDodgeHandler OnExecute;

        public static void Execute(string sourceUID, float[] dodgePosition)
        {
            if (OnExecute != null)
            {
                OnExecute(sourceUID, dodgePosition);
            }
        }
    }
}
