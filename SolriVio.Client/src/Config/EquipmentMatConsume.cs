/*
 * Config row registered as "EquipmentMatConsume" with array type, holding a material list for each
 * material type and level pair.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("EquipmentMatConsume", typeof(EquipmentMatConsume[]))]
    public class EquipmentMatConsume
    {
        public int EquipMatType { get; set; }
        public int Lv { get; set; }
        public int[] MatList { get; set; }
    }
}
