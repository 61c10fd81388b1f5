/*
 * Magic-only shield built on the base absorb shield: its final-damage hook passes a hit to the
 * shared pool logic only when the owner lacks MagicImmune and the attacker's type is not physical.
 * Round-end counting and the status-clear removal are inherited unchanged.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// Barrier that absorbs only magic hits and never acts on an owner with MagicImmune.
    /// </summary>
    public class CombatStatusAbsorbMagicAtk : CombatStatusAbsorb
    {
        public CombatStatusAbsorbMagicAtk(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "结界";
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void ApplyImmediately()
        {
        }

        protected override bool handleFixReceivedDamage(ref int damage, string sourceUID)
        {
            // The attacker's own attack type is checked here, unlike the both-type barrier, which
            // checks the status source's type.
            CombatActor attacker = owner.CombatOb.GetCombatActor(sourceUID);
            List<string> abilities = new List<string>(owner.Abilities);
            // An owner immune to magic keeps its pool intact, and the damage passes on unchanged.
            if (abilities.Contains("MagicImmune"))
            {
                return true;
            }
            // Physical attackers pass through without draining the pool.
            if (attacker.AttackType == Base.AttackType.PhysicalAttack)
            {
                return true;
            }
            return base.handleFixReceivedDamage(ref damage, sourceUID);
        }

        protected override void handleRoundEnded(int round)
        {
            base.handleRoundEnded(round);
        }
    }
}
