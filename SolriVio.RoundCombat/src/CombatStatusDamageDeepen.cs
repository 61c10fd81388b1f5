/*
 * Raises the damage the owner receives according to how wounded the attacker is. In the
 * received-damage fix chain, every missing percent of the attacker's Hp adds damagePerRate. One
 * AddValidTimes call is made per ended round, and both handlers are removed in Dispose.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class CombatStatusDamageDeepen : CombatStatus
    {
        int damagePerRate;

        public CombatStatusDamageDeepen(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // EffectValue is read without a key check here, so the dictionary indexer throws
            // KeyNotFoundException if it is missing.
            damagePerRate = Convert.ToInt32(statusInfo["EffectValue"]);
            owner.FixReceivedDamageHandlers += HandleFixReceivedDamage;
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "伤害加深";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.FixReceivedDamageHandlers -= HandleFixReceivedDamage;
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        bool HandleFixReceivedDamage(ref int damage, string sourceUID)
        {
            var source = owner.CombatOb.GetCombatActor(sourceUID);
            // An attacker at 30 of 120 Hp gives hpRate 25 and rateFix 75, and damagePerRate 2 then
            // adds 150 damage. An attacker at full Hp adds nothing, and the (int) cast truncates,
            // so 99.6% counts as 99.
            float hpRate = (float)source.Hp / (float)source.MaxHp * 100;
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
