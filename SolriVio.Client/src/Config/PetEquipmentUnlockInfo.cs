/*
 * Declares config rows bound to PetEquipmentUnlockInfos as an array; each row pairs a template ID
 * with entries of type and required star level.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("PetEquipmentUnlockInfos", typeof(PetEquipmentUnlockInfo[]))]
    public class PetEquipmentUnlockInfo
    {
        public int TemplateID { get; private set; }
        public PetEquipmentUnlockStarLevel[] UnlockInfo { get; private set; }
    }

    public class PetEquipmentUnlockStarLevel
    {
        public int Type;
        public int StarLevelRequired;
    }
}
