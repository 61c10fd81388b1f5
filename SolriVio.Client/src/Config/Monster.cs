/*
 * Holds one monster's configuration record as plain settable properties, grouped into identity and
 * templates, skill IDs, and combat and description settings. The ConfigClass attribute pairs the
 * class with the name "Monsters" and the array type Monster[].
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("Monsters", typeof(Monster[]))]
    public class Monster
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public string Model { get; set; }
        public int DivinityTemplate { get; set; }
        public int AbilityTemplate { get; set; }
        public int HallowPowerTemplate { get; set; }
        public int GrowthFactorTemplate { get; set; }

        public int BasicSkill { get; set; }
        /// <summary>
        /// Normal and passive skills are arrays and can hold several entries, while the other skill
        /// slots each hold a single int.
        /// </summary>
        public int[] NormalSkills { get; set; }
        public int[] PassiveSkills { get; set; }
        public int UniqueSkill { get; set; }
        public int HitBackSkill { get; set; }
        public int RushSkill { get; set; }

        public FightingMode FightingMode { get; set; }
        public int InitStarLevel { get; set; }
        public string BriefDescription { get; set; }
        public string Description { get; set; }
        public int BossType { get; set; }
    }
}
