/*
 * Makes the skill's owner pay hp to add damage. Up to EffectValue hp is split evenly across the
 * Damage effect's targets as extra damage. The owner is then shown a damage message and takes that
 * cost itself.
 */
using System;
using System.Collections.Generic;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
    public class SkillEffectSacrifice : SkillEffect
    {
        private int damageValue;
        private SkillEffectDamage skillEffectDamage;
        public SkillEffectSacrifice(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            damageValue = getSkillEffectValue("EffectValue");
            skillEffectDamage = skill.GetSkillEffect("Damage") as SkillEffectDamage;
            if (skillEffectDamage != null)
            {
                skillEffectDamage.FixExtraDamageHandlers += HandleFixExtraDamage;
            }            
        }

        public override void ApplySkillEffect()
        {

        }

        public override void Dispose()
        {
            if (skillEffectDamage != null)
            {
                skillEffectDamage.FixExtraDamageHandlers -= HandleFixExtraDamage;
            }            
        }

        private void HandleFixExtraDamage(Dictionary<string, int> damageInfo, Dictionary<string, int> extraDamageInfo)
        {
            List<string> targetUids = new List<string>(damageInfo.Keys);
            int c = targetUids.Count;
            // With no targets, nothing is added and the owner pays nothing.
            if (c <= 0)
            {
                return;
            }
            // The cost is capped to leave the owner at 1 hp: with 50 hp and EffectValue 80 the
            // cost is 49, and with 100 hp it stays 80.
            int hurt = skill.Owner.Hp - damageValue > 0 ? damageValue : skill.Owner.Hp - 1;
            // Integer split with a floor of 1: a cost of 49 over 3 targets gives 16 each, and a
            // cost of 0 still gives each target 1.
            int t = Math.Max(hurt / c, 1);
            foreach (string targetUID in targetUids)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
                damageInfo[target.UID] += t;
                extraDamageInfo[target.UID] += t;
            }
            // At 1 hp the cap has already made the cost 0, so the owner takes nothing while the
            // targets still received 1 each.
            hurt = skill.Owner.Hp == 1? 0:hurt;
            skill.Owner.CombatOb.SendCombatMessageToClient(ReceiveDamage.Build(skill.Owner.UID, hurt, "Sacrifice"));
            skill.Owner.ReceiveDamage(hurt);
        }
    }
}
