/*
 * Config record pairing an integer combat source with an integer max round; the ConfigClass
 * attribute names the entry CombatMaxRound and declares the type CombatMaxRound[].
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass("CombatMaxRound", typeof(CombatMaxRound[]))]
	public class CombatMaxRound
	{
		private int combatSource;

		private int maxRound;

		public int CombatSource
		{
			get
			{
				return combatSource;
			}
			set
			{
				combatSource = value;
			}
		}

		public int MaxRound
		{
			get
			{
				return maxRound;
			}
			set
			{
				maxRound = value;
			}
		}

		public CombatMaxRound()
		{
		}
	}
}
