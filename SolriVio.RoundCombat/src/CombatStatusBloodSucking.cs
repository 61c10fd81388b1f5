/*
 * A timed status that heals its owner by a fixed amount each time the owner's outgoing damage
 * passes through the applied-damage fix chain. It also makes one AddValidTimes call per ended
 * round. Both handlers are added in the constructor and removed in Dispose after the base cleanup.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class CombatStatusBloodSucking : CombatStatus
    {
        /// <summary>
        /// Heal per hit; it stays 0 when statusInfo has no EffectValue, and a 0-cure message is
        /// then still sent on every hit.
        /// </summary>
        int blood;

        public CombatStatusBloodSucking(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            if (statusInfo.ContainsKey("EffectValue"))
            {
                blood = Convert.ToInt32(statusInfo["EffectValue"]);
            }
            
            owner.CombatOb.RoundEnded += handleRoundEnded;
            owner.FixAppliedDamageHandlers += handleFixAppliedDamage;
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.FixAppliedDamageHandlers -= handleFixAppliedDamage;
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        public override string GetStatusAlias()
        {
            return "嗜血";
        }

        public override void ApplyImmediately()
        {
        }

        bool handleFixAppliedDamage(ref int damage, string targetUID, int skillID)
        {
            // The damage is left as it is, so the heal depends on neither the hit's size nor its
            // target.
            owner.CombatOb.SendCombatMessageToClient(
                Message.ReceiveCure.Build(owner.UID, blood));
            owner.ReceiveCure(blood);

            return true;
        }

        void handleRoundEnded(int round)
        {
            // Each ended round calls AddValidTimes once, whether or not the owner hit anything.
            AddValidTimes();
        }
    }
}
