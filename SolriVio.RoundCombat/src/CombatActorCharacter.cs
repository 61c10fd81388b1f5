/*
 * Combat actor that passes its camp to the base class and tags itself with the Character combatant
 * type.
 */
#region namespace
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    public class CombatActorCharacter : CombatActor
    {
        public CombatActorCharacter(CampType campType)
            : base(campType)
        {
            CombatantType = CombatantType.Character;
        }
    }
}
