/*
 * After the owning skill ends, the owner rushes every attackable enemy carrying at least one buff
 * of the configured BuffType, and each damage it deals during the rush gets EffectValue added. The
 * effect listens to the owner's ActorSkillEnded event and ignores other skills' endings. It
 * attaches its damage handler only for the duration of the ExecuteRush call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
    public class SkillEffectBuffRush : SkillEffect
    {
        private BuffType buffType;
        private int rushDamage;

        public SkillEffectBuffRush(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            if (effectInfo.ContainsKey("BuffType"))
            {
                // Parsed case-insensitively by name, so an unknown name throws; when the key is
                // absent, every buff type counts.
                buffType = (BuffType)Enum.Parse(typeof(BuffType), effectInfo["BuffType"].ToString(), true);
            }
            else
            {
                buffType = BuffType.All;
            }

            rushDamage = getSkillEffectValue("EffectValue");

            skill.Owner.ActorSkillEnded += handleActorSkillEnded;
        }

        public override void ApplySkillEffect()
        {

        }

        public override void Dispose()
        {
            skill.Owner.ActorSkillEnded -= handleActorSkillEnded;
        }

        private void handleActorSkillEnded(int skillID)
        {
            // Only the ending of this effect's own skill triggers the rush.
            if (skillID != skill.SkillID)
            {
                return;
            }

            List<CombatActor> listDstTargets = new List<CombatActor>();
            foreach (CombatActor enemy in skill.Owner.GetAttackableEnemies())
            {
                List<string> statusNames = enemy.GetBuffNames(buffType);
                if (statusNames.Count <= 0)
                {
                    continue;
                }
                listDstTargets.Add(enemy);
            }

            // When no enemy qualifies, there is no rush, no handler registration and no message.
            if (listDstTargets.Count == 0)
            {
                return;
            }

            StringBuilder sbDstTargets = new StringBuilder();
            for (int i = 0; i < listDstTargets.Count; i++)
            {
                sbDstTargets.Append(string.Format("{0}/{1}", listDstTargets[i].Name, listDstTargets[i].UID));

                if (i < listDstTargets.Count - 1)
                {
                    sbDstTargets.Append(",");
                }
            }

            // Added just before the rush and removed right after, so the bonus reaches only damage
            // the owner applies while ExecuteRush runs.
            skill.Owner.FixFinalAppliedDamageHandlers += fixFinalAppliedDamage;

            skill.Owner.ExecuteRush(listDstTargets, () =>
                {                    
                    skill.Owner.CombatOb.SendCombatMessageToClient(CombatBuffRushTip.Build(skill.Owner.UID, (int)buffType));
                });

            skill.Owner.FixFinalAppliedDamageHandlers -= fixFinalAppliedDamage;
        }

        private bool fixFinalAppliedDamage(ref int damage, string targetUID)
        {
            // Additive: a hit of 40 with EffectValue 15 becomes 55.
            damage = damage + rushDamage;
            return true;
        }
    }
}
