using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 宠物装备图标类型
    /// </summary>
    [ConfigClass("PetEquipmentIconType", typeof(PetEquipmentIconType[]))]
    public class PetEquipmentIconType
    {
        /// <summary>
        /// 战斗类型
        /// </summary>
        public int FightingMode { get; set; }
        /// <summary>
        /// 武器图标ID
        /// </summary>
        public int WeaponIconType { get; set; }
        /// <summary>
        /// 防具图标ID
        /// </summary>
        public int ArmorIconType { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public PetEquipmentIconType ()
        {
        }
    }
}
