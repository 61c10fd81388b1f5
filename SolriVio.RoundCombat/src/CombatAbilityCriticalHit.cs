/*
 * Gives the owner a chance to turn each outgoing hit into a critical hit, as one handler in its
 * applied-damage fix chain. On a hit, the handler rolls against CriticalHit, scales the damage by
 * CriticalHitDamage and tells the client. The constructor subscribes and Dispose unsubscribes.
 */
using System;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class CombatAbilityCriticalHit : CombatAbility
    {
        public CombatAbilityCriticalHit(CombatActor owner)
            : base(owner)
        {
            owner.FixAppliedDamageHandlers += HandleFixAppliedDamage;
        }

        public override string GetAbilityName()
        {
            return "CriticalHit";
        }

        public override string GetAbilityAlias()
        {
            return "暴击";
        }

        public override void Dispose()
        {
            owner.FixAppliedDamageHandlers -= HandleFixAppliedDamage;
        }

        bool HandleFixAppliedDamage(ref int damage, string targetUID, int skillID)
        {
            var criticalHit = owner.CriticalHit;

            Random rand = Utils.GetRandom();
            // NextDouble is in [0, 1), so CriticalHit works as a probability: 0.25 crits about a
            // quarter of hits, 0 never crits, and 1 or more always does.
            if (rand.NextDouble() < criticalHit)
            {
                // The cast truncates toward zero: 105 damage with a 1.5 multiplier becomes 157.
                damage = (int)(damage * owner.CriticalHitDamage); // 获得真正的伤害值
                owner.CombatOb.SendCombatMessageToClient(
                        Message.CombatCriticalHit.Build(targetUID));

                var target = owner.CombatOb.GetCombatActor(targetUID);

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
