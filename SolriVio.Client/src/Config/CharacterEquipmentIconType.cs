using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 角色装备图标类型
    /// </summary>
    [ConfigClass("CharacterEquipmentIconType", typeof(CharacterEquipmentIconType[]))]
    public class CharacterEquipmentIconType
    {
        /// <summary>
        /// 角色类型
        /// </summary>
        public int RoleType { get; set; }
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
        public CharacterEquipmentIconType ()
        {
        }
    }
}
