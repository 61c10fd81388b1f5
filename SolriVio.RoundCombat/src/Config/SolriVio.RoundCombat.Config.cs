/*
 * Holds one config record that pairs a skill ID with a list of effect dictionaries, registered
 * under the name SkillEffects as an array; each dictionary's EffectType selects an effect class
 * when a skill is built.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.RoundCombat.Config
{
    [ConfigClass("SkillEffects", typeof(SkillEffect[]))]
    public class SkillEffect
    {
        private int iD;
        private List<Dictionary<string, object>> skillEffects;

        public int ID
        {
            get { return iD; }
            set { iD = value; }
        }

        public List<Dictionary<string, object>> SkillEffects
        {
            get { return skillEffects; }
            set { skillEffects = value; }
        }
    }
}
