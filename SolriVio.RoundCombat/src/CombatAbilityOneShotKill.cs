/*
 * Makes every hit the owner deals finish its target: in the final applied-damage fix chain, the
 * damage is replaced by the target's current Hp. The handler is added in the constructor and
 * removed in Dispose.
 */
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public class CombatAbilityOneShotKill : CombatAbility
    {
        public CombatAbilityOneShotKill(CombatActor owner)
            : base(owner)
        {
            owner.FixFinalAppliedDamageHandlers += handleFixFinalAppliedDamage;
        }

        public override string GetAbilityName()
        {
            return "OneShotKill";
        }

        public override string GetAbilityAlias()
        {
            return "一击必杀";
        }

        public override void Dispose()
        {
            owner.FixFinalAppliedDamageHandlers -= handleFixFinalAppliedDamage;
        }

        bool handleFixFinalAppliedDamage(ref int damage, string targetUID)
        {
            var target = owner.CombatOb.GetCombatActor(targetUID);
            // A target left with 37 Hp takes exactly 37, whatever damage was computed before.
            damage = target.Hp;

            return true;
        }
    }
}
