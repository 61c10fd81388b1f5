/*
 * Raises OnExecute with the source UID for every subscribed handler; when nothing is subscribed,
 * the call is dropped.
 */
using System;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 战斗中对抗魔法
    /// </summary>
    public class CombatMagicImmune
    {
        static public event Action<string> OnExecute;

        static public void Execute(string sourceUID)
        {
            if (OnExecute != null)
            {
                OnExecute(sourceUID);
            }
        }
    }
}
