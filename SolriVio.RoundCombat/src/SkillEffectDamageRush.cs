/*
 * After its skill finishes, may make the owner rush the live targets that skill hit, for a fixed
 * damage per hit. While the skill deals damage, the applied-damage handler records each distinct
 * target UID. On ActorSkillEnded for the same skill, the list is copied and cleared, a percent
 * roll decides whether the rush happens, and dead targets are dropped. ExecuteRush then runs with
 * a final-damage override attached only for that call.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class SkillEffectDamageRush : SkillEffect
    {
        /// <summary>
        /// Damage of each rush hit, replacing whatever the rush would otherwise compute.
        /// </summary>
        int rushDamage;
        /// <summary>
        /// Chance in percent that the rush triggers after the skill.
        /// </summary>
        int activePercent;
        /// <summary>
        /// UIDs hit by the current cast of this skill, with no duplicates; cleared at the end of
        /// each cast.
        /// </summary>
        List<string> targetUIDs;

        public SkillEffectDamageRush(Dictionary<string, object> effectInfo, CombatSkillActive skill) 
            : base(effectInfo, skill)
        {
            targetUIDs = new List<string>();
            rushDamage = getSkillEffectValue("EffectValue");
            activePercent = getSkillEffectValue("ActivePercent");
            skill.Owner.FixAppliedDamageHandlers += handleFixAppliedDamageHandlers;
            skill.Owner.ActorSkillEnded += handleActorSkillEnded;
        }

        public override void ApplySkillEffect()
        {
        }

        public override void Dispose()
        {
            skill.Owner.ActorSkillEnded -= handleActorSkillEnded;
            skill.Owner.FixAppliedDamageHandlers -= handleFixAppliedDamageHandlers;
        }

        bool handleFixAppliedDamageHandlers(ref int damage, string targetUID, int skillID)
        {
            // Hits from other skills are not recorded, and this handler never changes the damage.
            if (skillID != skill.SkillID)
            {
                return true;
            }

            if (!targetUIDs.Contains(targetUID))
            {
                targetUIDs.Add(targetUID);
            }

            return true;
        }

        void handleActorSkillEnded(int skillID)
        {
            if (skillID != skill.SkillID)
            {
                return;
            }

            // Copying and clearing before the roll resets the list even when the roll fails or no
            // target is left alive.
            var hitUIDs = new List<string>(targetUIDs);
            targetUIDs.Clear();
            // Next(0, 100) yields 0 to 99, so an activePercent of 30 fires on 0 to 29, 30% of the
            // time. A value of 0 never fires and 100 always does.
            int rand = Utils.GetRandom().Next(0, 100);
            if (rand >= activePercent)
            {
                return;
            }
            
            // It stays null until a live target is found, so null afterwards means every hit
            // target is dead.
            List<CombatActor> targets = null;

            foreach (var uid in hitUIDs)
            {
                var target = skill.Owner.CombatOb.GetCombatActor(uid);
                if (target.IsDead)
                {
                    continue;
                }

                if (targets == null)
                {
                    targets = new List<CombatActor>();
                }

                if (!targets.Contains(target))
                {
                    targets.Add(target);
                }
            }

            if (targets == null)
            {
                return;
            }

            // The override is attached only for the ExecuteRush call and removed right after it,
            // so hits outside the rush keep their own damage.
            skill.Owner.FixFinalAppliedDamageHandlers += fixFinalAppliedDamage;
            skill.Owner.ExecuteRush(targets, () =>
            {
                skill.Owner.CombatOb.SendCombatMessageToClient(
                    Message.CombatDamageRushTip.Build(skill.Owner.UID));
            });
            skill.Owner.FixFinalAppliedDamageHandlers -= fixFinalAppliedDamage;
        }

        bool fixFinalAppliedDamage(ref int damage, string targetUID)
        {
            // Flat damage: with a rushDamage of 50, each rush hit deals 50, whatever the attack
            // and defense values.
            damage = rushDamage;
            return true;
        }
    }
}
