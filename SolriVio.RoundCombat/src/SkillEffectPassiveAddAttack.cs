/*
 * Gives the owner a permanent flat attack bonus. ApplySkillEffect attaches a refresher that
 * returns EffectValue and recomputes attack through RefreshAttack, and Dispose detaches it. The
 * constructor only reads the value, so attack is unchanged until ApplySkillEffect runs.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddAttack : SkillEffect
    {
        int attack;

        public SkillEffectPassiveAddAttack(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            attack = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldAttack = skill.Owner.NormalAttack;
            skill.Owner.ExtraAttackRefreshers += refreshExtraAtttack;
            skill.Owner.RefreshAttack();
        }

        public override void Dispose()
        {
            skill.Owner.ExtraAttackRefreshers -= refreshExtraAtttack;
        }

        int refreshExtraAtttack()
        {
            return attack;
        }
    }
}
