/*
 * Skill effect that applies the Sick status to each cast target that already has a named status.
 * It copies only the Duration and SubRage entries from the effect config into a fresh status-info
 * dictionary. Both of those entries and TargetStatus must exist.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    public class SkillEffectStatusSick : SkillEffect
    {
        // 针对的状态名称
        private string targetStatusName;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public SkillEffectStatusSick(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            targetStatusName = (string)effectInfo["TargetStatus"];
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            List<CombatActor> targets = ((CombatSkillActive)skill).CastTargets;
            foreach (CombatActor target in targets)
            {
                // A target without the named status is skipped; dodging is not checked here.
                if (!target.CheckStatus(targetStatusName))
                {
                    continue;
                }
                Dictionary<string, object> statusInfo = absorbStatusInfo(effectInfo);
                // The name goes into the info and is also passed as the first argument to
                // ApplyStatus.
                statusInfo.Add("StatusName", "Sick");
                target.ApplyStatus("Sick", statusInfo);
            }
        }

        public override void Dispose()
        {
            // nothing
        }

        private Dictionary<string, object> absorbStatusInfo(Dictionary<string, object> effectInfo)
        {
            // A new dictionary is built per target, and values are copied as stored, not passed
            // through getSkillEffectValue.
            return new Dictionary<string, object>()
            {
                {"Duration", effectInfo["Duration"]},
                {"SubRage", effectInfo["SubRage"]}
            };
        }
    }
}
