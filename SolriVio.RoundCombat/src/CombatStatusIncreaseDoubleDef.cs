/*
 * Raises both physical and magic defense by EffectValue while the status lasts. The same callback
 * feeds both extra-defense refresher lists, and both defenses are recomputed right after
 * subscribing and again after unsubscribing in Dispose. Each round end calls AddValidTimes.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.RoundCombat
{
    public class CombatStatusIncreaseDoubleDef : CombatStatus
    {
        private int doubleDefIncrease;

        public CombatStatusIncreaseDoubleDef(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            doubleDefIncrease = Convert.ToInt32(statusInfo["EffectValue"]);

            owner.ExtraDefenseRefreshers += refreshExtraDefense;
            owner.ExtraMagicDefRefreshers += refreshExtraDefense;
            // Without this immediate refresh, the bonus would not appear until something else
            // recomputed the defenses.
            owner.RefreshDefense();
            owner.RefreshMagicDefense();

            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "加双防";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.ExtraDefenseRefreshers -= refreshExtraDefense;
            owner.ExtraMagicDefRefreshers -= refreshExtraDefense;
            // Recomputed after removal so that the bonus no longer counts.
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
            // Positive counterpart of the decrease status: an EffectValue of 20 adds 20 to each
            // defense.
            return doubleDefIncrease;
        }
    }
}
