/*
 * Holds the single settings record for demon soul synthesis: value ranges as min/max pairs, costs,
 * free-use counts, a VIP level threshold, a node count and scale, a cap and a recovery period.
 * DemonSoulCore fetches it as one object, not as an array.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// No key or type is passed to the attribute here, unlike the array-based config classes in
    /// this namespace.
    /// </summary>
    [ConfigClass]
    public class SynthesizeDemonSoul
    {
        /// <summary>
        /// Each min/max pair is stored as given; nothing in this class checks that a minimum does
        /// not exceed its maximum.
        /// </summary>
        private int minInitDemonSoul;
        public int MinInitDemonSoul
        {
            get { return minInitDemonSoul; }
            set { minInitDemonSoul = value; }
        }

        private int maxInitDemonSoul;
        public int MaxInitDemonSoul
        {
            get { return maxInitDemonSoul; }
            set { maxInitDemonSoul = value; }
        }

        private int minDemonSoul;
        public int MinDemonSoul
        {
            get { return minDemonSoul; }
            set { minDemonSoul = value; }
        }

        private int maxDemonSoul;
        public int MaxDemonSoul
        {
            get { return maxDemonSoul; }
            set { maxDemonSoul = value; }
        }

        private int minGrowth;
        public int MinGrowth
        {
            get { return minGrowth; }
            set { minGrowth = value; }
        }

        private int maxGrowth;
        public int MaxGrowth
        {
            get { return maxGrowth; }
            set { maxGrowth = value; }
        }

        /// <summary>
        /// The cost and free-times fields are plain integers with no range checks, so a zero or
        /// negative value is kept as is.
        /// </summary>
        private int selectionCostBlue;
        public int SelectionCostBlue
        {
            get { return selectionCostBlue; }
            set { selectionCostBlue = value; }
        }

        private int randomGrowthCostBlue;
        public int RandomGrowthCostBlue
        {
            get { return randomGrowthCostBlue; }
            set { randomGrowthCostBlue = value; }
        }

        private int maxGrowthCostBlue;
        public int MaxGrowthCostBlue
        {
            get { return maxGrowthCostBlue; }
            set { maxGrowthCostBlue = value; }
        }

        private int nodeNum;
        public int NodeNum
        {
            get { return nodeNum; }
            set { nodeNum = value; }
        }

        private int randomGrowthFreeTimes;
        public int RandomGrowthFreeTimes
        {
            get { return randomGrowthFreeTimes; }
            set { randomGrowthFreeTimes = value; }
        }

        /// <summary>
        /// Held as a bare level number; this class does not compare it with any player value.
        /// </summary>
        private int maxGrowthRequireVipLv;
        public int MaxGrowthRequireVipLv
        {
            get { return maxGrowthRequireVipLv; }
            set { maxGrowthRequireVipLv = value; }
        }

        private int selectBlueFreeTimes;
        public int SelectBlueFreeTimes
        {
            get { return selectBlueFreeTimes; }
            set { selectBlueFreeTimes = value; }
        }

        /// <summary>
        /// The only floating-point field; every other setting is an integer.
        /// </summary>
        private float minNodeScale;
        public float MinNodeScale
        {
            get { return minNodeScale; }
            set { minNodeScale = value; }
        }

        private int maxDemonSoulTimes;
        public int MaxDemonSoulTimes
        {
            get { return maxDemonSoulTimes; }
            set { maxDemonSoulTimes = value; }
        }

        /// <summary>
        /// Stored as a bare integer; the unit of the period is not set by this class.
        /// </summary>
        private int demonSoulRecoverPeriod;
        public int DemonSoulRecoverPeriod
        {
            get { return demonSoulRecoverPeriod; }
            set { demonSoulRecoverPeriod = value; }
        }

        private int demonSoulCostGem;
        public int DemonSoulCostGem
        {
            get { return demonSoulCostGem; }
            set { demonSoulCostGem = value; }
        }
    }
}
