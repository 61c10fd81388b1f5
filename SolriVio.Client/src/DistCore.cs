/*
 * Looks up distribution settings by DistType. Init copies every Dist record from ConfigManager
 * into a dictionary, and the getters read the host, notice file and list-file names from it. Each
 * getter returns an empty string when the DistType has no record, so callers can't tell a missing
 * record from a stored empty value.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class DistCore
    {
        private static readonly DistCore _instance = new DistCore();
        public static DistCore Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Filled by loadDistConfigs and stays empty until Init runs, so every getter returns an
        /// empty string before that.
        /// </summary>
        protected Dictionary<DistType, Dist> distConfigs;

        public DistCore()
        {
            distConfigs = new Dictionary<DistType, Dist>();
        }

        public void Init()
        {
            loadDistConfigs();
        }

        public string GetHost(DistType distType)
        {
            if (!distConfigs.ContainsKey(distType))
            {
                return string.Empty;
            }
            return distConfigs[distType].Host;
        }

        public string GetDistListFile(DistType distType, SubDistType subDistType)
        {
            if (!distConfigs.ContainsKey(distType))
            {
                return string.Empty;
            }
            string strSubDistType = subDistType.ToString();

            // The enum's ToString name is the key, so a config key spelled differently from the
            // member name is never found and yields an empty string.
            if (!distConfigs[distType].DistListFiles.ContainsKey(strSubDistType))
            {
                return string.Empty;
            }
            return distConfigs[distType].DistListFiles[strSubDistType];
        }

        public string GetNoticeFile(DistType distType)
        {
            if (!distConfigs.ContainsKey(distType))
            {
                return string.Empty;
            }
            return distConfigs[distType].NoticeFile;
        }

        private void loadDistConfigs()
        {
            Dist[] allConfigs = ConfigManager.Instance.GetConfig<Dist[]>();
            foreach (var item in allConfigs)
            {
                // Add throws on a repeated DistType, so each DistType may appear only once. A
                // second Init call also throws, on its first record.
                distConfigs.Add(item.DistType, item);
            }
        }
    }
}
