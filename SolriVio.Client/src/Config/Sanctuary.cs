/*
 * Single sanctuary settings object: ConfigClass is given no name or array type, and
 * SanctuaryCore.Init reads it with GetConfig<Sanctuary>(). It holds the opponent count, the
 * challenge-time limit, and the integer amounts for clearing cooling, buying challenge time and
 * adding gems.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass]
    public class Sanctuary
    {
        private int __opponentNum;
        public int OpponentNum
        {
            get { return __opponentNum; }
            set { __opponentNum = value; }
        }

        private int __maxChallengeTimes;
        public int MaxChallengeTimes
        {
            get { return __maxChallengeTimes; }
            set { __maxChallengeTimes = value; }
        }

        private int __eliminateCoolingCost;
        public int EliminateCoolingCost
        {
            get { return __eliminateCoolingCost; }
            set { __eliminateCoolingCost = value; }
        }

        private int __buyChallengeTimeCost;
        public int BuyChallengeTimeCost
        {
            get { return __buyChallengeTimeCost; }
            set { __buyChallengeTimeCost = value; }
        }

        private int __addGem;
        public int AddGem
        {
            get { return __addGem; }
            set { __addGem = value; }
        }

        private int __buyChallengeTimeMaxCost;
        public int BuyChallengeTimeMaxCost
        {
            get { return __buyChallengeTimeMaxCost; }
            set { __buyChallengeTimeMaxCost = value; }
        }
    }
}
