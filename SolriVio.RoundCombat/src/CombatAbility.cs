/*
 * Base for abilities bound to one combat actor, which subclasses hook on construction and unhook
 * in Dispose.
 */
namespace SolriVio.RoundCombat
{
    public abstract class CombatAbility
    {
        protected CombatActor owner;

        public abstract string GetAbilityName();

        public abstract string GetAbilityAlias();

        public abstract void Dispose();

        public CombatAbility(CombatActor owner)
        {
            this.owner = owner;
        }
    }
}
