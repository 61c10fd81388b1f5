/*
 * Skill effect that adds extra damage to the same skill's Damage effect, scaled by how many
 * statuses of one buff type each target carries. ApplySkillEffect does nothing. The work happens
 * in a handler hooked onto SkillEffectDamage.FixExtraDamageHandlers, which that effect raises
 * after it computes per-target damage. If no Damage effect is found at construction, nothing is
 * hooked and this effect changes nothing.
 */
#region namespace
using System;
using System.Collections.Generic;
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 技能效果计算逻辑
    /// </summary>
    public class SkillEffectAddSkillDamage : SkillEffect
    {
        // 数量类型
        private BuffType buffType;
        // 伤害值
        private int damageValue;

        // Damage效果
        private SkillEffectDamage skillEffectDamage;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public SkillEffectAddSkillDamage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            // 1. 初始化类型
            if (effectInfo.ContainsKey("BuffType"))
            {
                // Parsed case-insensitively from the BuffType text; text that names no BuffType
                // member makes Enum.Parse throw.
                buffType = (BuffType)Enum.Parse(typeof(BuffType), effectInfo["BuffType"].ToString(), true);
            }
            else
            {
                // Without a BuffType entry, debuffs are counted.
                buffType = BuffType.Debuff;
            }
            // 2. 伤害值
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
        /// 应用技能效果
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
                List<string> buffNames = target.GetBuffNames(buffType);
                // e.g. damageValue 50 and a target with 3 statuses of the type gives 150, added to
                // both its damage and its extra-damage entry.
                int totalDamage = damageValue * buffNames.Count;
                damageInfo[target.UID] += totalDamage;
                extraDamageInfo[target.UID] += totalDamage;
            }
        }
    }
}
