/*
 * Skill effect that adds a fixed extra damage to each target of the same skill's Damage effect
 * that currently has a named status. ApplySkillEffect does nothing. Instead it hooks
 * FixExtraDamageHandlers at construction and unhooks in Dispose. TargetStatus is required, and
 * nothing is hooked if the skill has no Damage effect yet.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 状态绑定的Buff or Debuff 影响法术伤害/BUFF/DEBUFF
    /// </summary>
    public class SkillEffectStatusCurse : SkillEffect
    {
        // 目标状态
        private string targetStatusName;
        // 伤害值
        private int damageValue;

        // Damage效果
        private SkillEffectDamage skillEffectDamage;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public SkillEffectStatusCurse(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            // 1. 目标状态
            targetStatusName = (string)effectInfo["TargetStatus"];
            // 2. 目标状态伤害值
            damageValue = getSkillEffectValue("EffectValue");

            // 3. Damage效果
            skillEffectDamage = skill.GetSkillEffect("Damage") as SkillEffectDamage;
            // The Damage effect must already be on the skill when this constructor runs; otherwise
            // the hook is skipped.
            if (skillEffectDamage != null)
            {
                skillEffectDamage.FixExtraDamageHandlers += HandleFixExtraDamage;
            }
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            // nothing now
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void Dispose()
        {
            if (skillEffectDamage != null)
            {
                // Unhooking stops the Damage effect from calling into this effect after it is
                // disposed.
                skillEffectDamage.FixExtraDamageHandlers -= HandleFixExtraDamage;
            }
        }

        /// <summary>
        /// 负责增加额外伤害
        /// </summary>
        /// <param name="extraDamageInfo"></param>
        private void HandleFixExtraDamage(Dictionary<string, int> damageInfo, Dictionary<string, int> extraDamageInfo)
        {
            // Keys are copied first so the loop can write back into damageInfo while it iterates.
            List<string> targetUIDs = new List<string>(damageInfo.Keys);

            foreach (string targetUID in targetUIDs)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
                // 如果发现没有目标状态，那么不额外增加伤害
                if (!target.CheckStatus(targetStatusName))
                {
                    // A target without the status keeps its damage unchanged.
                    continue;
                }
                // e.g. damageValue 40 adds 40 to both maps for each target with the status; the
                // status itself is left in place.
                damageInfo[target.UID] += damageValue;
                extraDamageInfo[target.UID] += damageValue;
            }
        }
    }
}
