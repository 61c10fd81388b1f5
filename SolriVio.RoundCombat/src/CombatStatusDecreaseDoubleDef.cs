/*
 * Lowers both physical and magic defense by EffectValue while the status lasts. One callback is
 * registered on both extra-defense refresher lists, and both defenses are recomputed right away so
 * the change applies at once. Dispose unregisters the callback and recomputes again to restore
 * them. Each round end calls AddValidTimes.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.RoundCombat
{
    public class CombatStatusDecreaseDoubleDef : CombatStatus
    {
        private int doubleDefDecrease;

        public CombatStatusDecreaseDoubleDef(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            doubleDefDecrease = Convert.ToInt32(statusInfo["EffectValue"]);

            owner.ExtraDefenseRefreshers += refreshExtraDefense;
            owner.ExtraMagicDefRefreshers += refreshExtraDefense;
            owner.RefreshDefense();
            owner.RefreshMagicDefense();

            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "减双防";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.ExtraDefenseRefreshers -= refreshExtraDefense;
            owner.ExtraMagicDefRefreshers -= refreshExtraDefense;
            // Recomputed after unsubscribing so that the removed contribution drops out of both
            // defenses.
            owner.RefreshDefense();
            owner.RefreshMagicDefense();

            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override void ApplyImmediately()
        {

        }
        
        private void handleRoundEnded(int round)
        {
            AddValidTimes();
        }


        private int refreshExtraDefense()
        {
            // The value is negated, so an EffectValue of 20 contributes -20 to each defense.
            return -doubleDefDecrease;
        }
    }
}
