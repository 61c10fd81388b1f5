/*
 * Passive version of the critical-hit bonus that is never tied to a skill's duration. EffectValue
 * is read at construction, ApplySkillEffect attaches the refresher and recomputes CriticalHit, and
 * Dispose detaches it. Nothing changes until ApplySkillEffect is called.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddCriticalHit : SkillEffect
    {
        int criticalHit;

        public SkillEffectPassiveAddCriticalHit(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            criticalHit = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldCriticalHit = skill.Owner.CriticalHit;
            skill.Owner.ExtraCriticalHitRefreshers += refreshExtraCriticalHit;
            skill.Owner.RefreshCriticalHit();
        }

        public override void Dispose()
        {
            skill.Owner.ExtraCriticalHitRefreshers -= refreshExtraCriticalHit;
        }

        int refreshExtraCriticalHit()
        {
            return criticalHit;
        }
    }
}
