/*
 * Gives a skill a chance to finish off weakened targets. For each target at or below BloodRate
 * percent health, a roll against DeadRate percent replaces that target's damage with its current
 * hp. It plugs into the extra-damage handlers of the skill's Damage effect and does nothing when
 * the skill has none.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class SkillEffectDeadDamage : SkillEffect
    {
        private int deadRate;
        private int bloodRate;
        private SkillEffectDamage skillEffectDamage;
        public SkillEffectDeadDamage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            deadRate = getSkillEffectValue("DeadRate");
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
            List<string> targetUids = new List<string>(damageInfo.Keys);
            foreach (string targetUid in targetUids)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUid);
                // This uses the same percent threshold as the flat bonus: BloodRate 30 admits 250
                // of 1000 hp but not 400.
                if ((float)target.Hp/(float)target.MaxHp > bloodRate/100f)
                {
                    continue;
                }
                System.Random random = Utils.GetRandom();
                // Next(0,100) yields 0 to 99, so DeadRate 25 succeeds on 25 of the 100 values, and
                // 100 or more always succeeds.
                if (random.Next(0, 100) >= deadRate)
                {
                    continue;
                }
                // Damage is overwritten rather than added to, and extraDamageInfo is left
                // unchanged.
                damageInfo[target.UID] = target.Hp;
            }
        }
    }
}
