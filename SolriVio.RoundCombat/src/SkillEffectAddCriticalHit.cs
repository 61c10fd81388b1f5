/*
 * Raises the owner's critical-hit chance only while this skill is resolving. When the owner
 * signals prepared damage for this skill, an extra refresher is attached and CriticalHit is
 * recomputed. When the skill ends, the refresher is detached and the stat recomputed again. Both
 * event subscriptions last from construction to Dispose.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectAddCriticalHit : SkillEffect
    {
        int criticalHit;

        public SkillEffectAddCriticalHit(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            criticalHit = getSkillEffectValue("EffectValue");
            skill.Owner.AcotrSkillDamagePrepared += handleAddCriticalHit;
            skill.Owner.ActorSkillEnded += handleAddCriticalHitEnd;
        }

        public override void ApplySkillEffect()
        {
        }

        public override void Dispose()
        {
            skill.Owner.AcotrSkillDamagePrepared -= handleAddCriticalHit;
            skill.Owner.ActorSkillEnded -= handleAddCriticalHitEnd;
        }

        void handleAddCriticalHit(int skillID)
        {
            // The owner's events fire for every skill it casts, and other IDs are ignored so the
            // bonus stays tied to this one.
            if (skillID != skill.SkillID)
            {
                return;
            }

            skill.Owner.ExtraCriticalHitRefreshers += refreshExtraCriticalHit;
            // The stat is recomputed right after the refresher list changes, so CriticalHit
            // includes the bonus for the rest of this skill.
            skill.Owner.RefreshCriticalHit();
        }

        void handleAddCriticalHitEnd(int skillID)
        {
            if (skillID != skill.SkillID)
            {
                return;
            }

            // Detaching and recomputing at skill end puts CriticalHit back to its value without
            // this bonus.
            skill.Owner.ExtraCriticalHitRefreshers -= refreshExtraCriticalHit;
            skill.Owner.RefreshCriticalHit();
        }

        int refreshExtraCriticalHit()
        {
            return criticalHit;
        }
    }
}
