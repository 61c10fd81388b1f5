/*
 * Adds to a skill's damage in proportion to each target's current rage by hooking the extra-damage
 * handlers of the same skill's Damage effect. If the skill has no Damage effect, nothing is hooked
 * and the effect does nothing.
 */
using System.Collections.Generic;

namespace SolriVio.RoundCombat
{
    public class SkillEffectAddRageDamage : SkillEffect
    {
        private int damageValue;
        private SkillEffectDamage skillEffectDamage;
        public SkillEffectAddRageDamage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            :base(effectInfo,skill)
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
            // The keys are copied first because the loop writes back into damageInfo, and changing
            // a dictionary while enumerating its live key collection throws.
            List<string> targetUids = new List<string>(damageInfo.Keys);
            foreach (string targetUid in targetUids)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUid);
                // EffectValue is a percent of rage, with integer division: 30 with rage 85 adds
                // 25, and the same amount goes into both the total and the extra-damage record.
                int t = damageValue * target.Rage / 100;
                damageInfo[target.UID] += t;
                extraDamageInfo[target.UID] += t;
            }
        }
    }
}
