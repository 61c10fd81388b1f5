/*
 * A plain value record of a finished combat: the result, deaths on each side, the last round and
 * the total damage.
 */
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public struct CombatSummary
    {
        public CombatResult Result;

        public int AttackerDeathCount;
        public int DefenderDeathCount;

        public int LastRound;
        public int TotalDamage;
    }
}
