/*
 * Raises OnExecute with the attacker and defender TeamForce in that order. With no subscriber
 * Execute does nothing, so handlers must register before the call to see it.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 得知阵容
    /// </summary>
    public class NoticeTeamForce
    {
        static public event Action<TeamForce, TeamForce> OnExecute;

        static public void Execute(TeamForce attackerForce, TeamForce defenderForce)
        {
            if (OnExecute != null)
            {
                OnExecute(attackerForce, defenderForce);
            }
        }
    }
}
