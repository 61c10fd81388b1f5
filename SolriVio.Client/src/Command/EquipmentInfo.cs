/*
 * Refreshes one equipment slot on the current character with its UID, id and level, casting the
 * slot from int to EquipmentType.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class EquipmentInfo
    {
        public static void Execute (int equipmentType, string UID, int id, int level)
        {
            GameWorld.Instance.CurrentCharacter.RefreshEquipment ((EquipmentType)equipmentType, UID, id, level);
        }
    }
}
