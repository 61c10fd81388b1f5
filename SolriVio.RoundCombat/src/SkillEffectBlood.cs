/*
 * Skill effect that heals the caster by a percentage of the damage dealt by the same skill's
 * Damage effect. It reads that effect's TotalDamage at apply time, so the Damage effect has to be
 * applied first for the value to reflect this cast.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 法术效果逻辑
    /// </summary>
    public class SkillEffectBlood : SkillEffect
    {
        private int bloodRate;

        /// <summary>
        /// 创造一个法术效果伤害对象
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectBlood(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            bloodRate = getSkillEffectValue("BloodRate");
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            SkillEffectDamage damageEffect = skill.GetSkillEffect("Damage") as SkillEffectDamage;
            if (damageEffect == null)
            {
                // Without a Damage effect there is nothing to heal from, so neither a message nor
                // a cure is sent.
                return;
            }
            // TotalDamage sums per-target damage after attacker fixes and defense, before
            // received-damage fixes, extra, fixed or shield damage.
            int totalDamage = damageEffect.TotalDamage;

            // e.g. TotalDamage 400 and BloodRate 25 give (int)(400 * 25 * 0.01f) = 100; the float
            // is truncated toward zero.
            int value = (int)(totalDamage * bloodRate * 0.01f);
            // The client message goes out before ReceiveCure is applied to the caster.
            skill.Owner.CombatOb.SendCombatMessageToClient(ReceiveCure.Build(skill.Owner.UID, value));
            skill.Owner.ReceiveCure(value);
        }

        public override void Dispose()
        {
            // nothing
        }
    }
}
