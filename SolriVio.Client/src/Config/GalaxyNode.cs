/*
 * Config row for one galaxy level, giving its bonus type code, bonus value and display alias.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("GalaxyNodes", typeof(GalaxyNode[]))]
    public class GalaxyNode
    {
        public int Level { get; set; }
        public int BonusType { get; set; }
        public int BonusValue { get; set; }
        public string Alias { get; set; }

        /// <summary>
        /// This is a plain cast, so codes that match no enum member still convert without error.
        /// </summary>
        public PropBonusType PropBonusType { get { return (PropBonusType)BonusType; } }
    }
}
