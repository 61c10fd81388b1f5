/*
 * After its skill ends, the owner rushes every attackable enemy that currently has the
 * TargetStatus status, and each hit's damage during the rush is replaced by EffectValue. The
 * effect listens to the owner's ActorSkillEnded event, ignores other skills' endings and attaches
 * its damage handler only around the ExecuteRush call.
 */
using System.Collections.Generic;
using System.Text;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
    public class SkillEffectStatusRush : SkillEffect
    {
        private string targetStatusName;
        private int rushDamage;

        public SkillEffectStatusRush(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            // TargetStatus is required and must be a string; a missing key or another type throws.
            targetStatusName = (string)effectInfo["TargetStatus"];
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
                if (!enemy.CheckStatus(targetStatusName))
                {
                    continue;
                }
                listDstTargets.Add(enemy);
            }

            if (listDstTargets.Count == 0)
            {
                // When no enemy has the status, there is no rush and no message.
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

            // Paired with the removal after ExecuteRush, so only damage dealt during the rush is
            // replaced.
            skill.Owner.FixFinalAppliedDamageHandlers += fixFinalAppliedDamage;

            skill.Owner.ExecuteRush(listDstTargets, () =>
                {
                    skill.Owner.CombatOb.SendCombatMessageToClient(CombatStatusRushTip.Build(skill.Owner.UID, targetStatusName));
                });

            skill.Owner.FixFinalAppliedDamageHandlers -= fixFinalAppliedDamage;
        }

        private bool fixFinalAppliedDamage(ref int damage, string targetUID)
        {
            // This sets damage rather than adding to it: a hit of 40 with EffectValue 15 becomes
            // 15, whatever the hit would have done.
            damage = rushDamage;
            return true;
        }
    }
}
