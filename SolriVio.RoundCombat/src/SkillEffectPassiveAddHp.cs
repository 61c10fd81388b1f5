/*
 * Passive Hp bonus. ApplySkillEffect attaches a refresher that returns EffectValue, recomputes Hp
 * through RefreshHp and pushes the resulting values to the client. Dispose detaches the refresher,
 * and the constructor only reads the value.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class SkillEffectPassiveAddHp : SkillEffect
    {
        int hp;

        public SkillEffectPassiveAddHp(Dictionary<string, object> effectInfo, CombatSkillPassive skill)
            : base(effectInfo, skill)
        {
            hp = getSkillEffectValue("EffectValue");
        }

        public override void ApplySkillEffect()
        {
            var oldHp = skill.Owner.Hp;
            skill.Owner.ExtraHpRefreshers += refreshExtraHp;
            skill.Owner.RefreshHp();
            // The client receives the refreshed MaxHp and Hp as two separate ActorUpdated
            // messages, both read after RefreshHp has run.
            skill.Owner.CombatOb.SendCombatMessageToClient(
                Message.ActorUpdated.Build(skill.Owner.UID, "MaxHp", skill.Owner.MaxHp));
            skill.Owner.CombatOb.SendCombatMessageToClient(
                Message.ActorUpdated.Build(skill.Owner.UID, "Hp", skill.Owner.Hp));
        }

        public override void Dispose()
        {
            skill.Owner.ExtraHpRefreshers -= refreshExtraHp;
        }

        int refreshExtraHp()
        {
            return hp;
        }
    }
}
