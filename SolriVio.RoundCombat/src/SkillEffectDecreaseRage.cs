/*
 * Skill effect that removes a configured amount of rage from each cast target except summons and
 * dodgers. It reports each measured loss to the client and adds it to totalRage.
 * SkillEffectAbsorbTargetRage extends it and gives that total to the caster.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 怒气消减
    /// </summary>
    public class SkillEffectDecreaseRage : SkillEffect
    {
        protected int rageValue;
        /// <summary>
        /// Only added to here; the constructor and the absorbing subclass are what set it back to
        /// 0.
        /// </summary>
        protected int totalRage;

        /// <summary>
        /// 创造一个法术效果Damage对象
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectDecreaseRage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            // 1. 初始化怒气消减数值
            rageValue = getSkillEffectValue("RageValue");
            totalRage = 0;
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            // 1. 逐个角色显示怒气消减
            List<CombatActor> targets = ((CombatSkillActive)skill).CastTargets;
            foreach (CombatActor actor in targets)
            {
                // Summons are skipped before the dodge check and contribute nothing to totalRage.
                if (actor.CombatantType == CombatantType.Summon)
                {
                    continue;
                }
                if (actor.DodgeFlag)
                {
                    continue;
                }
                int before = actor.Rage;
                actor.SubRage(rageValue);
                // The loss is measured from Rage, so if a target at 10 rage hit for 30 stops at
                // zero, only 10 is counted.
                int subRage = before - actor.Rage;
                // Negated so the client receives the loss as a negative change.
                actor.CombatOb.SendCombatMessageToClient(ActorRageChanged.Build(actor.UID, -subRage));
                totalRage += subRage;
            }
        }

        public override void Dispose()
        {
            // nothing for now
        }
    }
}
