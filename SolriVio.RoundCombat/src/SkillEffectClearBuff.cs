/*
 * Skill effect that clears, from every cast target, each status the target reports for one buff
 * type. The type is read once at construction, case-insensitively, with Debuff as the default.
 */
#region namespace
using System;
using System.Collections.Generic;
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 清除Debuff
    /// </summary>
    public class SkillEffectClearBuff : SkillEffect
    {
        protected BuffType buffType;

        /// <summary>
        /// 创造一个法术效果Damage对象
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectClearBuff(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            // 1. 初始化Buff类型
            if (effectInfo.ContainsKey("BuffType"))
            {
                // Enum.Parse throws if the text names no BuffType member.
                buffType = (BuffType)Enum.Parse(typeof(BuffType), effectInfo["BuffType"].ToString(), true);
            }
            else
            {
                buffType = BuffType.Debuff;
            }
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            // 1. 取得角色
            List<CombatActor> targets = ((CombatSkillActive)skill).CastTargets;
            foreach (CombatActor target in targets)
            {
                // 2. 取得Debuff的列表
                List<string> buffNames = target.GetBuffNames(buffType);
                // Each name from the list fetched above is passed to ClearStatus on the same
                // target.
                foreach (string buffName in buffNames)
                {
                    // 3. 清理Debuff
                    target.ClearStatus(buffName);
                }
                // 4. 取得最终Buff列表
                buffNames = target.GetBuffNames(buffType);
            }
        }

        public override void Dispose()
        {
            // nothing for now
        }
    }
}
