/*
 * Raises the owner's HitBack stat by EffectValue, and with it the counterattack roll.
 * ApplySkillEffect attaches the refresher and calls RefreshHitBack, and Dispose detaches it; the
 * constructor only stores the value.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddHitBack : SkillEffect
    {
        int hitBack;

        public SkillEffectPassiveAddHitBack(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            hitBack = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldHitBack = skill.Owner.HitBack;
            skill.Owner.ExtraHitBackRefreshers += refreshExtraHitBack;
            skill.Owner.RefreshHitBack();
        }

        public override void Dispose()
        {
            skill.Owner.ExtraHitBackRefreshers -= refreshExtraHitBack;
        }

        int refreshExtraHitBack()
        {
            return hitBack;
        }
    }
}
