/*
 * Skill effect that creates a CombatAura of a configured type for the caster. It tells the client
 * which cast targets the aura covers, then applies the aura's effect. The AuraType entry is
 * required and unboxed directly, so it must be stored as an int.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 光环效果逻辑
    /// </summary>
    public class SkillEffectAura : SkillEffect
    {
        private int auraType;
        private CombatAura auraOb;

        /// <summary>
        /// 创造一个法术效果Damage对象
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectAura(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            auraType = (int)effectInfo["AuraType"];
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            // 1. 生成光环
            auraOb = new CombatAura(skill.Owner, auraType);
            // 5 is only the starting capacity; the list grows if there are more targets.
            List<string> targets = new List<string>(5);
            // Only UIDs go into the message; the aura itself is built from the caster and the
            // type, not from this target list.
            foreach (CombatActor actor in ((CombatSkillActive)skill).CastTargets)
            {
                targets.Add(actor.UID);
            }
            // 2. 发送光环应用通知
            skill.Owner.CombatOb.SendCombatMessageToClient(
                CombatApplyAura.Build(skill.Owner.UID, skill.SkillID, auraType, targets));
            // 3. 应用光环作用
            auraOb.ApplyAuraEffect();
        }

        public override void Dispose()
        {
            // nothing for now
        }
    }
}
