/*
 * Base type for one configured skill effect: it keeps the effect's dictionary and its owning
 * skill, and lets subclasses read numeric values that grow with the owner's skill level. The
 * constructor needs an EffectType key, which CombatSkill also uses to pick the subclass.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat.Config;

namespace SolriVio.RoundCombat
{
    public abstract class SkillEffect
    {
        protected Dictionary<string, object> effectInfo;
        protected CombatSkill skill;
        public string EffectType { get; private set; }

        public SkillEffect(Dictionary<string, object> effectInfo, CombatSkill skill)
        {
            this.effectInfo = effectInfo;
            this.skill = skill;
            EffectType = effectInfo["EffectType"] as string;
        }

        /// <summary>
        /// Returns the base value (0 if the key is absent) plus the per-level increase times (fixed
        /// skill level - 1). The increase is truncated to int before the multiply, so base 10,
        /// increase 2.5 and fixed level 4 give 10 + 2*3 = 16.
        /// </summary>
        protected int getSkillEffectValue(string effectName)
        {
            var value = 0;
            if (effectInfo.ContainsKey(effectName))
            {
                value = Convert.ToInt32(effectInfo[effectName]);
            }

            var effectInc = effectName + "Increase";
            if (effectInfo.ContainsKey(effectInc))
            {
                var skillLevel = Formulas.CalcFixSkillLevel(skill.SkillConfig.RequiredQualityLevel,
                    skill.Owner.GetSkillLevel(skill.SkillID)
                );
                var realSkillLevel = skillLevel - 1;
                value += (int)Convert.ToDouble(effectInfo[effectInc]) * realSkillLevel;
                return value;
            }
            return value;
        }

        public abstract void ApplySkillEffect();
        public abstract void Dispose();
    }
}
