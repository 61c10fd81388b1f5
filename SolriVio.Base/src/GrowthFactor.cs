/*
 * Stores one integer growth factor per stat; the constructor takes HP first, then attack, defence,
 * speed and magic defence, unlike the atk, def, hp order of AttributesInfo.
 */
namespace SolriVio.Base
{
    public class GrowthFactor
    {
        public int HPFactor = 0;
        public int AttackFactor = 0;
        public int DefenseFactor = 0;
        public int SpeedFactor = 0;
        public int MagicDefFactor = 0;

        public GrowthFactor(int hpFactor, int atkFactor, int defFactor, int speedFactor, int magicDefFactor)
        {
            this.HPFactor = hpFactor;
            this.AttackFactor = atkFactor;
            this.DefenseFactor = defFactor;
            this.SpeedFactor = speedFactor;
            this.MagicDefFactor = magicDefFactor;
        }
    }
}
