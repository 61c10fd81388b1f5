/*
 * Shared holder for the single Sanctuary config object. SanctuaryConfig stays null until Init
 * loads it from ConfigManager, and each later Init call replaces it.
 */
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public sealed class SanctuaryCore
    {
        private static readonly SanctuaryCore instance = new SanctuaryCore();
        public static SanctuaryCore Instance
        {
            get { return instance; }
        }

        private SanctuaryCore()
        {

        }

        #region SanctuaryConfig
        private Sanctuary __sanctuaryConfig;
        public Sanctuary SanctuaryConfig
        {
            get { return __sanctuaryConfig; }
            private set { __sanctuaryConfig = value; }
        }
        #endregion

        public void Init()
        {
            SanctuaryConfig = ConfigManager.Instance.GetConfig<Sanctuary>();
        }
    }
}
