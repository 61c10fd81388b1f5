/*
 * Config row, loaded from the AuraSkillEffects table as an array, that maps an aura type to one
 * attribute per formation slot. Types exposes the nine Formation values, cast to AttributeType in
 * slot order, and caches the list on first read.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat.Config
{
    [ConfigClass("AuraSkillEffects", typeof(AuraSkillEffect[]))]
    public class AuraSkillEffect
    {
        private List<AttributeType> types;

        public int AuraType { get; set; }
        public int Formation1 { get; set; }
        public int Formation2 { get; set; }
        public int Formation3 { get; set; }
        public int Formation4 { get; set; }
        public int Formation5 { get; set; }
        public int Formation6 { get; set; }
        public int Formation7 { get; set; }
        public int Formation8 { get; set; }
        public int Formation9 { get; set; }

        public List<AttributeType> Types
        {
            get
            {
                if (types != null)
                {
                    return types;
                }
                // Index 0 is Formation1 and index 8 is Formation9. Once this list is built, later
                // changes to the Formation properties are not reflected in it.
                types = new List<AttributeType>() {(AttributeType) Formation1, (AttributeType) Formation2, 
                (AttributeType) Formation3, (AttributeType) Formation4,
                (AttributeType) Formation5, (AttributeType) Formation6,
                (AttributeType) Formation7, (AttributeType) Formation8,
                (AttributeType) Formation9};
                return types;
            }
        }
    }
}
