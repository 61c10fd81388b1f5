/*
 * Gives the owner a chance to counterattack when it is hit. Each ActorAttacked event passes
 * through a series of early exits that rule out hits which may not be countered. It then rolls
 * against the owner's HitBack rate and asks the owner to run the counter, and the client message
 * is sent through a callback. The subscription is tied to the ability's lifetime by the
 * constructor and Dispose.
 */
using System;
using SolriVio.Base;
using System.Linq;
using SolriVio.RoundCombat.Config;

namespace SolriVio.RoundCombat
{
    public class CombatAbilityHitBack : CombatAbility
    {
        public CombatAbilityHitBack(CombatActor owner)
            : base(owner)
        {
            owner.ActorAttacked += HandleActorAttacked;
        }

        public override string GetAbilityName()
        {
            return "HitBack";
        }

        public override string GetAbilityAlias()
        {
            return "反击";
        }

        public override void Dispose()
        {
            owner.ActorAttacked -= HandleActorAttacked;
        }

        private void HandleActorAttacked(string sourceUID, int skillID, int receivedDamage, bool isMainTarget)
        {
            // Only the main target of an attack can counter; other targets of the same attack
            // never do.
            if (isMainTarget == false)
            {
                return;
            }
            
            // The result is used without a null check, so sourceUID must name an actor in this
            // combat.
            var source = owner.CombatOb.GetCombatActor(sourceUID);

            // Attacks from buildings never provoke a counter.
            if (source.CombatantType == CombatantType.Building)
            {
                return;
            }

            if (owner.IsDead)
            {
                return;
            }

            // A hit that dealt no damage provokes no counter.
            if (receivedDamage <= 0)
            {
                return;
            }

            // The hit's skill is looked up by ID in the skill config, and an ID with no entry
            // means no counter.
            var skillConfigs = ConfigManager.Instance.GetConfig<Config.Skill[]>();
            var skill = skillConfigs.Where(c => c.ID == skillID).FirstOrDefault();

            if (skill == null)
            {
                return;
            }

            // Hits from passive or unique skills are not countered; only other skill types reach
            // the roll.
            if (skill.Type == SkillType.Passive)
            {
                return;
            }

            if (skill.Type == SkillType.Unique)
            {
                return;
            }
            
            float hitBack = owner.HitBack;

            Random rand = Utils.GetRandom();
            // As with criticals, HitBack is compared with NextDouble in [0, 1) as a probability.
            if (rand.NextDouble() < hitBack)
            {
                owner.ExecuteHitBack(source, () =>
                {
                    owner.CombatOb.SendCombatMessageToClient(Message.CombatHitBack.Build(owner.UID));
                });
            }
        }
    }
}
