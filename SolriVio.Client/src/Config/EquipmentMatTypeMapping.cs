/*
 * Config row registered as "EquipmentMatTypeMapping", tying a fighting mode and equipment type to
 * an equipment material type.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("EquipmentMatTypeMapping", typeof(EquipmentMatTypeMapping[]))]
    public class EquipmentMatTypeMapping
    {
        public int FightingMode { get; set; }
        public int EquipmentType { get; set; }
        public int EquipMatType { get; set; }
    }
}
