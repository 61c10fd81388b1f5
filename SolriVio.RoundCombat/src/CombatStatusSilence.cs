/*
 * Stops the owner from casting its unique skill while the status lasts by adding a checker that
 * answers false to CanCastUniqueSkillCheckers. It makes one AddValidTimes call per ended round.
 * The checker and the round handler are added in the constructor and removed in Dispose.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class CombatStatusSilence : CombatStatus
    {
        public CombatStatusSilence(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            owner.CanCastUniqueSkillCheckers += checkCanCastUniqueSkill;
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "沉默";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.CanCastUniqueSkillCheckers -= checkCanCastUniqueSkill;
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {
        }

        /// <summary>
        /// The answer never depends on round or skill, so this veto lasts exactly as long as the
        /// checker stays subscribed.
        /// </summary>
        bool checkCanCastUniqueSkill()
        {
            return false;
        }

        void handleRoundEnded(int round)
        {
            AddValidTimes();
        }
    }
}
