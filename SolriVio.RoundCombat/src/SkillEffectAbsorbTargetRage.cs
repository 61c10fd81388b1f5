/*
 * Skill effect that drains rage from targets using the inherited rage-decrease logic. It then
 * gives the drained total to the caster and reports the caster's measured gain to the client.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 吸取气桶气
    /// </summary>
    public class SkillEffectAbsorbTargetRage : SkillEffectDecreaseRage
    {
        /// <summary>
        /// 创造一个法术效果Damage对象
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectAbsorbTargetRage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            // The base call adds the rage actually removed from targets to totalRage.
            base.ApplySkillEffect();
            // 0. 如果没有消减气桶气，那么不进行后续执行
            if (totalRage <= 0)
            {
                return;
            }
            // 1. 发动者增加怒气
            int before = skill.Owner.Rage;
            skill.Owner.AddRage(totalRage);
            // The gain is measured from the change in Rage, so the message reports what AddRage
            // applied rather than totalRage.
            int addRage = skill.Owner.Rage - before;
            skill.Owner.CombatOb.SendCombatMessageToClient(ActorRageChanged.Build(skill.Owner.UID, addRage));
            // Reset here because the base ApplySkillEffect only adds to it, so the next
            // application starts from zero.
            totalRage = 0;
        }


        public override void Dispose()
        {
            // nothing for now
        }

    }
}
