/*
 * Holds the single Titan mode config object that TitanCore.Init reads. MapName names the mission
 * map whose steps, connections, monsters and event teleports TitanCore queries; the other two
 * values hold the opponent count and the per-day reset limit.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass]
	public class Titan
	{
		private int opponentNum;
        public int OpponentNum
        {
            get { return opponentNum; }
            set { opponentNum = value; }
        }

        private int maxResetTimesPerDay;
        public int MaxResetTimesPerDay
        {
            get { return maxResetTimesPerDay; }
            set { maxResetTimesPerDay = value; }
        }

        private string mapName;
        public string MapName
        {
            get { return mapName; }
            set { mapName = value; }
        }
	}
}
