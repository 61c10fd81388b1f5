/*
 * Cancels all damage the owner would receive from magic attackers, as one handler in its final
 * received-damage fix chain, and tells the client the immunity fired. The handler is added in the
 * constructor and removed in Dispose.
 */
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class CombatAbilityMagicImmune : CombatAbility
    {
        public CombatAbilityMagicImmune(CombatActor owner)
            : base(owner)
        {
            owner.FixFinalReceivedDamageHandlers += handleFixFinalReceivedDamage;
        }

        public override string GetAbilityName()
        {
            return "MagicImmune";
        }

        public override string GetAbilityAlias()
        {
            return "魔法免疫";
        }

        public override void Dispose()
        {
            owner.FixFinalReceivedDamageHandlers -= handleFixFinalReceivedDamage;
        }

        bool handleFixFinalReceivedDamage(ref int damage, string sourceUID)
        {
            var source = owner.CombatOb.GetCombatActor(sourceUID);
            // The check uses the attacker's AttackType, not the skill, so every hit from a magic
            // attacker qualifies.
            if (source.AttackType != AttackType.MagicAttack)
            {
                return false;
            }

            // When the owner's DodgeFlag is set, no immunity message is sent and the damage is
            // left alone.
            if (owner.DodgeFlag)
            {
                return false;
            }

            owner.CombatOb.SendCombatMessageToClient(
                Message.CombatMagicImmune.Build(owner.UID));

            // Zeroing through the ref parameter removes the damage, and returning true reports
            // that this handler changed it.
            damage = 0;

            return true;
        }
    }
}
