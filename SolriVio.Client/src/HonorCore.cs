/*
 * Singleton lookup for honor data. Init copies the maximum honor level from the common config,
 * then indexes hero-number rows by honor level and name rows by ID. Queries then answer whether an
 * honor level has a hero-number entry and which title belongs to a given honor level or rank.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
    public class HonorCore
    {
        public static HonorCore Instance { get { return _instance; } }

        private static readonly HonorCore _instance = new HonorCore();

        private int maxHonorLevel;
        public int MaxHonorLevel { get { return maxHonorLevel; } private set { maxHonorLevel = value; } }

        private Dictionary<int, SolriVio.Client.Config.HonorHeroNumber> allHeroNumberConfigs;
        private Dictionary<int, SolriVio.Client.Config.HonorName> allHonorNameConfigs;

        public HonorCore()
        {
            allHeroNumberConfigs = new Dictionary<int, Config.HonorHeroNumber>();
            allHonorNameConfigs = new Dictionary<int, Config.HonorName>();
        }

        public void Init()
        {
            // Relies on ConfigCore having already loaded its common config.
            MaxHonorLevel = Client.ConfigCore.Instance.CommonConfig.MaxHonorLevel;
            Client.Config.HonorHeroNumber[] heroNumberConfigArr = ConfigManager.Instance.GetConfig<Client.Config.HonorHeroNumber[]>();
            // Dictionary.Add throws on a repeated key, so Init can run only once.
            foreach (var honorHeroNumber in heroNumberConfigArr)
                allHeroNumberConfigs.Add(honorHeroNumber.HonorLv, honorHeroNumber);

            Client.Config.HonorName[] honorNameConfigArr = ConfigManager.Instance.GetConfig<Client.Config.HonorName[]>();
            foreach (var honorName in honorNameConfigArr)
                allHonorNameConfigs.Add(honorName.Id, honorName);
        }

        public bool CanAdditiveHero(int honorLv)
        {
            // True only for levels that have an exact hero-number row; no range matching is done.
            return allHeroNumberConfigs.ContainsKey(honorLv);
        }

        public string GetHonorNameByHonorLv(int honorLv)
        {
            // The honor level is first reduced to a rank by Formulas, because titles are keyed by
            // that rank.
            int honorRankLevel = Formulas.CalcHonorRankLevel(honorLv);
            return GetHonorNameByHonorRankLv(honorRankLevel);
        }

        public string GetHonorNameByHonorRankLv(int honorRankLevel)
        {
            if (!allHonorNameConfigs.ContainsKey(honorRankLevel))
                return string.Empty;
            return allHonorNameConfigs[honorRankLevel].Name;
        }
    }
}
