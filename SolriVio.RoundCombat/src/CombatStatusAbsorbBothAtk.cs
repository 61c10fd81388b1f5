using System;
using System.Collections.Generic;
using System.Linq;

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// Barrier that absorbs both attack types, skipping whichever type the owner is already immune
    /// to.
    /// </summary>
    public class CombatStatusAbsorbBothAtk : CombatStatusAbsorb
    {
        public CombatStatusAbsorbBothAtk(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "物魔结界";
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
            List<string> abilities = new List<string>(owner.Abilities);
            // The attack type checked is that of the status's source (the actor who applied the
            // barrier), not the attacker's; when the owner is immune to it, the pool is left
            // untouched.
            if (abilities.Contains("PhysicalImmune") && source.AttackType == Base.AttackType.PhysicalAttack)
            {
                return true;
            }
            if (abilities.Contains("MagicImmune") && source.AttackType == Base.AttackType.MagicAttack)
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
