/*
 * Adds EffectValue to the owner's magic defense. ApplySkillEffect attaches the refresher to
 * ExtraMagicDefRefreshers and recomputes through RefreshMagicDefense, and Dispose detaches it.
 * Nothing changes until ApplySkillEffect is called.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddMagicDefense : SkillEffect
    {
        int magicDefense;

        public SkillEffectPassiveAddMagicDefense(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            magicDefense = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldMagicDefense = skill.Owner.MagicDefense;
            skill.Owner.ExtraMagicDefRefreshers += refreshExtraMagicDefense;
            skill.Owner.RefreshMagicDefense();
        }

        public override void Dispose()
        {
            skill.Owner.ExtraMagicDefRefreshers -= refreshExtraMagicDefense;
        }

        int refreshExtraMagicDefense()
        {
            return magicDefense;
        }
    }
}
