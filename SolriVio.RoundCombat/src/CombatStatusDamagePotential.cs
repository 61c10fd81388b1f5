/*
 * Raises the damage the owner deals according to how wounded its target is. In the applied-damage
 * fix chain, each missing percent of the target's Hp adds damagePerRate to the hit. The status
 * counts one AddValidTimes per ended round and drops both handlers in Dispose.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class CombatStatusDamagePotential : CombatStatus
    {
        int damagePerRate;

        public CombatStatusDamagePotential(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // The indexer has no ContainsKey guard, so a statusInfo without EffectValue throws
            // KeyNotFoundException.
            damagePerRate = Convert.ToInt32(statusInfo["EffectValue"]);
            owner.FixAppliedDamageHandlers += HandleFixAppliedDamage;
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "潜力";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.FixAppliedDamageHandlers -= HandleFixAppliedDamage;
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        bool HandleFixAppliedDamage(ref int damage, string targetUID, int skillID)
        {
            // The target's Hp sets the bonus.
            var target = owner.CombatOb.GetCombatActor(targetUID);
            // A target at 40 of 200 Hp gives hpRate 20 and rateFix 80, so with damagePerRate 3 the
            // hit gains 240. A target at full Hp gains nothing.
            float hpRate = (float)target.Hp / (float)target.MaxHp * 100;
            int rateFix = 100 - (int)hpRate;
            
            damage = damage + damagePerRate * rateFix;
            
            return true;
        }

        void handleRoundEnded(int round)
        {
            AddValidTimes();
        }
    }
}
