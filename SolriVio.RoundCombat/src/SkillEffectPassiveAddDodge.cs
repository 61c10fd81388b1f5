/*
 * Passive dodge bonus. The EffectValue read in the constructor is returned by a refresher, which
 * ApplySkillEffect attaches before recomputing through RefreshDodge and which Dispose detaches
 * again.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddDodge : SkillEffect
    {
        int dodge;

        public SkillEffectPassiveAddDodge(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            dodge = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldDodge = skill.Owner.Dodge;
            skill.Owner.ExtraDodgeRefreshers += refreshExtraDodge;
            skill.Owner.RefreshDodge();
        }

        public override void Dispose()
        {
            skill.Owner.ExtraDodgeRefreshers -= refreshExtraDodge;
        }

        int refreshExtraDodge()
        {
            return dodge;
        }
    }
}
