/*
 * Shared holder for the Common, DailyReward and Server configs, each fetched from ConfigManager by
 * Init. Callers read the properties from ConfigCore.Instance. Before Init they hold their default
 * values, so DailyRewardsConfig is null, and only Init can set them.
 */
using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public sealed class ConfigCore
    {
        private static readonly ConfigCore instance = new ConfigCore();
        public static ConfigCore Instance
        {
            get { return instance; }
        }

        private ConfigCore()
        {

        }

        #region CommonConfig
        private Common __commonConfig;
        public Common CommonConfig
        {
            get { return __commonConfig; }
            private set { __commonConfig = value; }
        }
        #endregion

        #region DailyRewards
        private DailyReward[] __dailyRewardsConfig;
        public DailyReward[] DailyRewardsConfig
        {
            get { return __dailyRewardsConfig; }
            private set { __dailyRewardsConfig = value; }
        }
        #endregion

        #region Server Config
        private Server __serverConfig;
        public Server ServerConfig
        {
            get { return __serverConfig; }
            private set { __serverConfig = value; }
        }
        #endregion

        /// <summary>
        /// Each call fetches all three configs again, in this order, and overwrites the earlier
        /// values.
        /// </summary>
        public void Init()
        {
            CommonConfig = ConfigManager.Instance.GetConfig<Common>();
            DailyRewardsConfig = ConfigManager.Instance.GetConfig<DailyReward[]>();
            ServerConfig = ConfigManager.Instance.GetConfig<Server>();
        }
    }
}
