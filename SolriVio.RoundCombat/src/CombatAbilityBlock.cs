/*
 * Gives an actor a chance to halve damage it takes from non-monster attackers. The constructor
 * adds a handler to the owner's received-damage handlers, and Dispose removes it.
 */
using System;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
    public class CombatAbilityBlock : CombatAbility
    {
        public CombatAbilityBlock(CombatActor owner) : base(owner)
        {
            owner.FixReceivedDamageHandlers += HandleFixReceivedDamage;
        }

        public override string GetAbilityName()
        {
            return "Block";
        }

        public override string GetAbilityAlias()
        {
            return "格挡";
        }

        public override void Dispose()
        {
            owner.FixReceivedDamageHandlers -= HandleFixReceivedDamage;
        }

        private bool HandleFixReceivedDamage(ref int damage, string sourceUID)
        {
            CombatActor attacker = owner.CombatOb.GetCombatActor(sourceUID);
            // Monster attackers skip the roll, so their damage is never halved here.
            if (attacker.CombatantType == CombatantType.Monster)
            {
                return false;
            }
            float oddsRate = owner.Block;

            System.Random random = Utils.GetRandom();
            // The owner's Block value is a probability compared with a draw in [0,1): 0.25
            // succeeds about one time in four, and 1 or more succeeds every time.
            if (random.NextDouble() < oddsRate)
            {
                // The cast truncates, so 7 damage becomes 3.
                damage = (int)(damage * 0.5f);
                owner.CombatOb.SendCombatMessageToClient(CombatBlock.Build(owner.UID));
                return true;
            }

            return false;
        }
    }
}
