/*
 * Value snapshot of a character's level and total attack, hp, defence, magic defence, vitality and
 * force, all as plain integers.
 */
namespace SolriVio.Client
{
    public struct CharacterBeforeLevelUpInfo
    {
        public int Level;
        public int TotalAtk;
        public int TotalHp;
        public int TotalDef;
        public int TotalMagicDef;
        public int Vitality;
        public int Force;
    }
}
