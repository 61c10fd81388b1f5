/*
 * Updates the item id in one equipment slot on the current character, casting the slot from int to
 * EquipmentType.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class EquipmentIDInfo
    {
        public static void Execute (int equipmentType, int id)
        {
            GameWorld.Instance.CurrentCharacter.RefreshEquipmentID ((EquipmentType)equipmentType, id);
        }
    }
}
