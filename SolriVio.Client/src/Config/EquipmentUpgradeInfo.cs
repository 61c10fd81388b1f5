/*
 * Config row for one quality level, giving its maximum strengthen level, money cost and color
 * index, and loaded as an array under the EquipmentUpgradeInfo name.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("EquipmentUpgradeInfo", typeof(EquipmentUpgradeInfo[]))]
    public class EquipmentUpgradeInfo
    {
        public int QualityLv { get; set; }
        public int MaxStrengthenLv { get; set; }
        public int MoneyCost { get; set; }
        public int ColorIndex { get; set; }
    }
}
