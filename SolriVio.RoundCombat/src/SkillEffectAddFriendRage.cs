/*
 * Skill effect that adds a configured amount of rage to every cast target and sends each target's
 * measured rage change to the client. Unlike the rage decrease, it skips no target for dodging or
 * combatant type.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 怒气增加
    /// </summary>
    public class SkillEffectAddFriendRage : SkillEffect
    {
        /// <summary>
        /// Read once from the RageValue effect value at construction.
        /// </summary>
        protected int rageValue;

        /// <summary>
        /// 创造一个法术效果Damage对象
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectAddFriendRage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            // 1. 初始化怒气增加数值
            rageValue = getSkillEffectValue("RageValue");
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            // 1. 逐个角色显示怒气增加
            List<CombatActor> targets = ((CombatSkillActive)skill).CastTargets;
            foreach (CombatActor actor in targets)
            {
                int before = actor.Rage;
                actor.AddRage(rageValue);
                // The reported change is measured, so if Rage goes from 40 to 50 with rageValue
                // 20, the message carries 10.
                int addRage = actor.Rage - before;
                actor.CombatOb.SendCombatMessageToClient(ActorRageChanged.Build(actor.UID, addRage));
            }
        }

        public override void Dispose()
        {
            // nothing for now
        }
    }
}
