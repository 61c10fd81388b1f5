/*
 * Adds EffectValue to the owner's block as a passive bonus. The constructor stores the value,
 * ApplySkillEffect registers the refresher and calls RefreshBlock so the stat includes it, and
 * Dispose removes the refresher.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddBlock : SkillEffect
    {
        int block;

        public SkillEffectPassiveAddBlock(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            block = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldBlock = skill.Owner.Block;
            skill.Owner.ExtraBlockRefreshers += refreshExtraBlock;
            skill.Owner.RefreshBlock();
        }

        public override void Dispose()
        {
            skill.Owner.ExtraBlockRefreshers -= refreshExtraBlock;
        }

        int refreshExtraBlock()
        {
            return block;
        }
    }
}
