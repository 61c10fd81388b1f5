/*
 * Cancels all damage the owner would take from physical attackers. It is one handler in the final
 * received-damage fix chain and sends the client a physical-immune message when it fires. The
 * subscription lasts from construction to Dispose.
 */
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.RoundCombat
{
    public class CombatAbilityPhysicalImmune : CombatAbility
    {
        public CombatAbilityPhysicalImmune(CombatActor owner)
            : base(owner)
        {
            owner.FixFinalReceivedDamageHandlers += handleFixFinalReceivedDamage;
        }

        public override string GetAbilityName()
        {
            return "PhysicalImmune";
        }

        public override string GetAbilityAlias()
        {
            return "物理免疫";
        }

        public override void Dispose()
        {
            owner.FixFinalReceivedDamageHandlers -= handleFixFinalReceivedDamage;
        }

        bool handleFixFinalReceivedDamage(ref int damage, string sourceUID)
        {
            var source = owner.CombatOb.GetCombatActor(sourceUID);
            // The attacker's AttackType decides the check, so magic attackers fall through
            // untouched.
            if (source.AttackType != AttackType.PhysicalAttack)
            {
                return false;
            }

            // A set DodgeFlag skips both the message and the zeroing.
            if (owner.DodgeFlag)
            {
                return false;
            }

            owner.CombatOb.SendCombatMessageToClient(
                Message.CombatPhysicalImmune.Build(owner.UID));

            // Damage is set to 0 through the ref parameter, and true reports the change.
            damage = 0;
            return true;
        }
    }
}
