/*
 * Updates only the level of the equipment slot named by the int, which is cast to EquipmentType.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class EquipmentLevelInfo
    {
        public static void Execute (int equipmentType, int level)
        {
            GameWorld.Instance.CurrentCharacter.RefreshEquipmentLevel ((EquipmentType)equipmentType, level);
        }
    }
}
