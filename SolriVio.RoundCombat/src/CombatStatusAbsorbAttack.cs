/*
 * A shield variant that soaks only physical hits. It reuses the base pool and round handling but
 * skips absorption when the owner has the PhysicalImmune ability or the attacker's attack type is
 * magic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolriVio.RoundCombat
{
    public class CombatStatusAbsorbAttack : CombatStatusAbsorb
    {
        public CombatStatusAbsorbAttack(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
        }

        public override string GetStatusAlias()
        {
            return "护盾";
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
            CombatActor attacker = owner.CombatOb.GetCombatActor(sourceUID);
            List<string> abilities = new List<string>(owner.Abilities);
            // In both skip cases it returns true and leaves both damage and the pool untouched, so
            // an owner already immune to physical hits keeps its full shield.
            if (abilities.Contains("PhysicalImmune"))
            {
                return true;
            }
            if (attacker.AttackType == Base.AttackType.MagicAttack)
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
