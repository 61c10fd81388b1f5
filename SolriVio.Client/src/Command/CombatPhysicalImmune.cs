/*
 * Raises OnExecute with the source UID for every subscribed handler; when nothing is subscribed,
 * Execute has no effect.
 */
using System;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 战斗中对抗物理
    /// </summary>
    public class CombatPhysicalImmune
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
