/*
 * Raises OnExecute with the source UID for every subscribed handler; with no subscriber, Execute
 * does nothing.
 */
using System;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 战斗中吸收伤害
    /// </summary>
    public class CombatAbsorbDamage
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
