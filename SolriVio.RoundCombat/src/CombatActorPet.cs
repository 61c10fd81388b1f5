/*
 * Combat actor that only forwards its camp to the base class and sets its combatant type to Pet.
 */
#region namespace
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    public class CombatActorPet : CombatActor
    {
        #region constructor
        /// <summary>
        /// 创造一个作战角色
        /// </summary>
        /// <param name="campType"></param>
        public CombatActorPet(CampType campType)
            : base(campType)
        {
            CombatantType = CombatantType.Pet;
        }
        #endregion
    }
}
