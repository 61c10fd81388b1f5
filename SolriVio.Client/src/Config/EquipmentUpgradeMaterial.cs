/*
 * Config row registered as "EquipmentUpgradeMaterial", giving each material id a base cost, a
 * color and a default background color.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("EquipmentUpgradeMaterial", typeof(EquipmentUpgradeMaterial[]))]
    public class EquipmentUpgradeMaterial
    {
        public int Id { get; set; }
        public int BaseCost { get; set; }
        public int Color { get; set; }
        public int BackgroundColor { get; set; } //默认材料背景颜色
    }
}
