/*
 * Config record mapping a quality level to a prefix name, registered under "EquipmentPrefixNames"
 * as an array; private setters keep both values read-only to other code.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("EquipmentPrefixNames", typeof(EquipmentPrefixName[]))]
    public class EquipmentPrefixName
    {
        private int qualityLv;
        public int QualityLv
        {
            get { return qualityLv; }
            private set { qualityLv = value; }
        }

        private string prefixName;
        public string PrefixName
        {
            get { return prefixName; }
            private set { prefixName = value; }
        }

    }
}
