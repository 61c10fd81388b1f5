/*
 * Singleton holding pet star-level data: the maximum star level from the common config, and a
 * lookup from star level to factor that Init fills from PetStarLevel rows. A second Init call
 * throws, because Add meets keys already present.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
	public class PetCore
	{
		static readonly PetCore _instance = new PetCore ();

		int maxPetStarLevel;
		Dictionary<int, float> starLevelToPetStarLevelFactor;

		public PetCore ()
		{
			starLevelToPetStarLevelFactor = new Dictionary<int, float> ();
		}

		public static PetCore Instance
		{
			get
			{
				return _instance;
			}
		}

		public int MaxPetStarLevel 
		{
			get {
				return maxPetStarLevel;
			}
			private set {
				maxPetStarLevel = value;
			}
		}

		public void Init()
		{
			MaxPetStarLevel = ConfigCore.Instance.CommonConfig.MaxPetStarLevel;

			PetStarLevel[] configs = ConfigManager.Instance.GetConfig<PetStarLevel [] > ();
			foreach (var config in configs)
			{
				starLevelToPetStarLevelFactor.Add(config.StarLevel, config.StarLevelFactor);
			}
		}

		/// <summary>
		/// An unknown star level gives 0 rather than an error.
		/// </summary>
		public float GetStarLevelFactor(int starLevel)
		{
			if (!starLevelToPetStarLevelFactor.ContainsKey(starLevel))
			{
				return 0f;
			}

			return starLevelToPetStarLevelFactor[starLevel];
		}

		/// <summary>
		/// Sums the soul-of-hero upgrade cost for each star level from 1 up to the monster's
		/// initial star level; an initial level of 3 adds the formula's results for 1, 2 and 3. A
		/// non-positive initial level returns int.MaxValue instead of 0.
		/// </summary>
		public int GetCostForSyethesizingHero(int monsterID)
		{
			int initStarLevel = MonsterCore.Instance.GetInitStarLevel(monsterID);
			if (initStarLevel <= 0)
			{
				return int.MaxValue;
			}

			int totalCost = 0;
			for (int i = 1; i <= initStarLevel; i++)
			{
				totalCost += Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(i);
			}
			return totalCost;
		}
	}
}
