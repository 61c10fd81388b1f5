/*
 * Skill effect that, when its own skill kills a target, makes the caster perform a rush whose hits
 * deal a fixed configured damage. It subscribes to the caster's ActorKillTarget event on
 * construction and unsubscribes in Dispose. ApplySkillEffect does nothing.
 */
#region namespace
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 技能效果计算逻辑
    /// </summary>
    public class SkillEffectDeadRush : SkillEffect
    {
        // 冲撞伤害值
        private int rushDamage;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public SkillEffectDeadRush(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            rushDamage = getSkillEffectValue("EffectValue");
            // The subscription stays until Dispose, so kills by other skills arrive here as well
            // and are filtered by skill ID.
            skill.Owner.ActorKillTarget += handleActorKillTarget;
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
            skill.Owner.ActorKillTarget -= handleActorKillTarget;
        }

        private void handleActorKillTarget(string targetUID, int skillID)
        {
            // 1. 判断是否是本技能击杀了对方角色
            if (skillID != skill.SkillID)
            {
                return;
            }
            CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
            // The override is attached just before ExecuteRush and detached right after it
            // returns, so only damage fixed while that call runs is replaced.
            skill.Owner.FixFinalAppliedDamageHandlers += fixFinalAppliedDamage;
            skill.Owner.ExecuteRush(null, new Action(()=>
                {
                    // This callback sends the dead-rush tip message to the client.
                    skill.Owner.CombatOb.SendCombatMessageToClient(CombatDeadRushTip.Build(skill.Owner.UID));
                }));
            skill.Owner.FixFinalAppliedDamageHandlers -= fixFinalAppliedDamage;
        }

        private bool fixFinalAppliedDamage(ref int damage, string targetUID)
        {
            // The incoming damage is replaced outright; e.g. 500 becomes rushDamage 80 if
            // EffectValue is 80.
            damage = rushDamage;
            return true;
        }
    }
}
