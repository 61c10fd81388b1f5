/*
 * A status that heals its owner by EffectValue at the start of every round while the owner is
 * alive, and counts one AddValidTimes per ended round. Healing runs on RoundStarted and counting
 * on RoundEnded. Both handlers are added in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class CombatStatusCureOverTime : CombatStatus
    {
        /// <summary>
        /// Heal per round; 0 when EffectValue is absent.
        /// </summary>
        int blood;

        public CombatStatusCureOverTime(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            if (statusInfo.ContainsKey("EffectValue"))
            {
                blood = Convert.ToInt32(statusInfo["EffectValue"]);
            }
            owner.CombatOb.RoundStarted += handleRoundStarted;
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.CombatOb.RoundStarted -= handleRoundStarted;
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "圣疗";
        }

        public override void ApplyImmediately()
        {
        }

        void handleRoundStarted(int round)
        {
            // A dead owner gets neither the heal nor the message.
            if (owner.IsDead)
            {
                return;
            }

            owner.CombatOb.SendCombatMessageToClient(
                Message.ReceiveCure.Build(owner.UID, blood));
            owner.ReceiveCure(blood);
        }

        void handleRoundEnded(int round)
        {
            // Counting on RoundEnded means each round's heal happens before that round is counted.
            AddValidTimes();
        }
    }
}
