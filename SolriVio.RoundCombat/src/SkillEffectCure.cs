/*
 * Skill effect that heals each cast target by one amount fixed when the effect is built. Poisoned
 * targets receive zero instead. The per-target amounts go to the client in one message before any
 * target receives its cure.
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
    /// 治疗效果逻辑
    /// </summary>
    public class SkillEffectCure : SkillEffect
    {
        private int cureValue;

        /// <summary>
        /// 创造一个作战技能的Cure效果
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectCure(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            // 原始治疗值
            int percent = getSkillEffectValue("CureRate");
            // The amount uses the caster's NormalAttack at construction, so later changes to it do
            // not affect this effect; e.g. attack 200, CureRate 50 and CureValue 20 give
            // CalcRoundedInteger(100) + 20 = 120, which then goes to CalcFinalDamage with the
            // skill range.
            cureValue = Formulas.CalcFinalDamage(Formulas.CalcRoundedInteger(skill.Owner.NormalAttack * percent * 0.01f) + getSkillEffectValue("CureValue"), this.skill.SkillConfig.Range);
        }

        /// <summary>
        /// 应用技能效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            List<CombatActor> targets = ((CombatSkillActive)skill).CastTargets;
            Dictionary<string, int> cureInfo = new Dictionary<string, int>();
            foreach (CombatActor target in targets)
            {
                string targetUID = target.UID;
                // 1.1 检查目标是否中毒了
                if (target.CheckStatus("Poison"))
                {
                    // A poisoned target stays in the message with 0, so the client still lists it,
                    // and ReceiveCure(0) is called for it.
                    cureInfo.Add(targetUID, 0);
                }
                else
                {
                    cureInfo.Add(targetUID, cureValue);
                }
            }
            // 2. 发送治疗信息
            skill.Owner.CombatOb.SendCombatMessageToClient(CombatCure.Build(skill.Owner.UID, skill.SkillID, cureInfo));
            // 3. 应用治疗
            foreach (CombatActor target in targets)
            {
                // The Add above throws on a duplicate UID, so each target appears once here.
                target.ReceiveCure(cureInfo[target.UID]);
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        public override void Dispose()
        {
            // nothing for now
        }


    }
}
