/*
 * Adds a flat defense bonus from EffectValue to the owner. ApplySkillEffect adds the refresher to
 * ExtraDefenseRefreshers and then calls RefreshDefense so the new total takes effect, and Dispose
 * removes the refresher.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddDefense : SkillEffect
    {
        int defense;

        public SkillEffectPassiveAddDefense(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            defense = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldDefense = skill.Owner.Defense;
            skill.Owner.ExtraDefenseRefreshers += refreshExtraDefense;
            skill.Owner.RefreshDefense();
        }

        public override void Dispose()
        {
            skill.Owner.ExtraDefenseRefreshers -= refreshExtraDefense;
        }

        int refreshExtraDefense()
        {
            return defense;
        }
    }
}
