/*
 * Singleton index of galaxy node configs keyed by level. Init fills it once from the config
 * manager, and the getters then read a level's alias, bonus type and bonus value. Every getter
 * treats an unknown level as having no node and returns an empty string, PropBonusType.None or 0.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
    public class GalaxyCore
    {
        public static GalaxyCore Instance { get { return instance; } }

        private static readonly GalaxyCore instance = new GalaxyCore();

        private int maxGalaxyLv;
        public int MaxGalaxyLv { get { return maxGalaxyLv; } private set { maxGalaxyLv = value; } }

        private Dictionary<int, Client.Config.GalaxyNode> galaxyNodeConfigs;

        private GalaxyCore()
        {
            galaxyNodeConfigs = new Dictionary<int, Config.GalaxyNode>();
        }

        public void Init()
        {
            Client.Config.GalaxyNode[] galaxyNodeConfigArr = ConfigManager.Instance.GetConfig<Client.Config.GalaxyNode[]>();
            // Dictionary.Add throws on a repeated Level, so both a duplicate config row and a
            // second call to Init fail.
            foreach (var galaxyNodeConfig in galaxyNodeConfigArr)
                galaxyNodeConfigs.Add(galaxyNodeConfig.Level, galaxyNodeConfig);
            // This counts nodes, so it equals the top level only when levels run from 1 to N with
            // no gaps; levels 1, 2 and 4 give 3.
            MaxGalaxyLv = galaxyNodeConfigs.Count;
        }

        public string GetGalaxyNodeAlias(int galaxyLevel)
        {
            if (!galaxyNodeConfigs.ContainsKey(galaxyLevel))
                return string.Empty;
            return galaxyNodeConfigs[galaxyLevel].Alias;
        }

        public PropBonusType GetPropBonusType(int galaxyLevel)
        {
            if (!galaxyNodeConfigs.ContainsKey(galaxyLevel))
                return PropBonusType.None;
            return galaxyNodeConfigs[galaxyLevel].PropBonusType;
        }

        public int GetPropBonusValue(int galaxyLevel)
        {
            if (!galaxyNodeConfigs.ContainsKey(galaxyLevel))
                return 0;
            return galaxyNodeConfigs[galaxyLevel].BonusValue;
        }
    }
}
