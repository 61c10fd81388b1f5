/*
 * Adds a flat EffectValue to the skill's damage against targets at or below a health percentage
 * given by BloodRate. It works by hooking the extra-damage handlers of the same skill's Damage
 * effect, and nothing is hooked when the skill lacks a Damage effect.
 */
using System.Collections.Generic;

namespace SolriVio.RoundCombat
{
    public class SkillEffectBullyDamage : SkillEffect
    {
        private int damageValue;
        private int bloodRate;
        private SkillEffectDamage skillEffectDamage;
        public SkillEffectBullyDamage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            damageValue = getSkillEffectValue("EffectValue");
            bloodRate = getSkillEffectValue("BloodRate");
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
            // The keys are copied because the loop writes into damageInfo while iterating.
            List<string> targetUids = new List<string>(damageInfo.Keys);
            foreach (string targetUid in targetUids)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUid);
                // BloodRate is a percent: with 30, a target at 250 of 1000 hp qualifies and one at
                // 400 does not. The float casts stop Hp/MaxHp from truncating to 0.
                if ((float)target.Hp/(float)target.MaxHp > bloodRate/100f)
                {
                    continue;
                }
                // The total and the extra-damage record both get the same flat amount.
                damageInfo[target.UID] += damageValue;
                extraDamageInfo[target.UID] += damageValue;
            }
        }
    }
}
