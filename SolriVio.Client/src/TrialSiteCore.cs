/*
 * Shared holder for the TrialSite config. TrialSiteConfig keeps its default value until Init loads
 * it from ConfigManager, and each later Init call replaces it.
 */
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public sealed class TrialSiteCore
    {
        private static readonly TrialSiteCore instance = new TrialSiteCore();
        public static TrialSiteCore Instance
        {
            get { return instance; }
        }

        private TrialSiteCore()
        {

        }

        #region TrialSiteConfig
        private TrialSite __trialSiteConfig;
        public TrialSite TrialSiteConfig
        {
            get { return __trialSiteConfig; }
            private set { __trialSiteConfig = value; }
        }
        #endregion

        public void Init()
        {
            TrialSiteConfig = ConfigManager.Instance.GetConfig<TrialSite>();
        }
    }
}
