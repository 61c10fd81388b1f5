/*
 * Single config object declared without a name or array type, unlike the row configs. It holds
 * dragon-wide settings: the challenge count, the cooling time, the gem cost to refresh, and the
 * gem cost to clear the cooldown.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass]
	public class DragonCommon
	{
		public int DragonChallengeTimes
		{
			get { return dragonChallengeTimes; }
			set { dragonChallengeTimes = value; }
		}

		public int DragonCoolTime
		{
			get { return dragonCoolTime; }
			set { dragonCoolTime = value; }
		}
		
		public int DragonRefreshGemCost
		{
			get { return dragonRefreshGemCost; }
			set { dragonRefreshGemCost = value; }
		}
		
		public int DragonClearCoolTimeGemCost
		{
			get { return dragonClearCoolTimeGemCost; }
			set { dragonClearCoolTimeGemCost = value; }
		}
		
		private int dragonChallengeTimes;
		private int dragonCoolTime;
		private int dragonRefreshGemCost;
		private int dragonClearCoolTimeGemCost;
	}
}
