/*
 * Singleton holding vitality settings: the cost per mission and per elite mission, the recovery
 * period, the vitality gained by buying, and the VitalityCommon config object. Init copies the
 * four numbers from ConfigCore's common config and loads VitalityCommon from ConfigManager. The
 * setters are private, so Init is the only place they change; until it runs, the numbers read 0
 * and VitalityCommonConfig is null.
 */
using SolriVio.Client.Config;
using SolriVio.Base;
using SolriVio.Base.Config;

namespace SolriVio.Client
{
    public class VitalityCore
    {
        private int _vitalityCostPerMission;
        public int VitalityCostPerMission
        {
            get { return _vitalityCostPerMission; }
            private set { _vitalityCostPerMission = value; }
        }
        private int _vitalityCostPerEliteMission;
        public int VitalityCostPerEliteMission
        {
            get { return _vitalityCostPerEliteMission; }
            private set { _vitalityCostPerEliteMission = value; }
        }
        private int _vitalityRecoverPeriod;
        public int VitalityRecoverPeriod
        {
            get { return _vitalityRecoverPeriod; }
            private set { _vitalityRecoverPeriod = value; }
        }
        private int _buyRewardVitality;
        public int BuyRewardVitality
        {
            get { return _buyRewardVitality; }
            private set { _buyRewardVitality = value; }
        }

        private VitalityCommon _vitalityCommonConfig;
        public VitalityCommon VitalityCommonConfig
        {
            get { return _vitalityCommonConfig; }
            private set { _vitalityCommonConfig = value; }
        }

        /// <summary>
        /// The shared instance is created when the type is first used, but it holds no values until
        /// Init is called on it.
        /// </summary>
        private static readonly VitalityCore _instance = new VitalityCore();
        public static VitalityCore Instance { get { return _instance; } }

        public VitalityCore()
        {
        }

        public void Init()
        {
            // The four numbers are copied once; later changes to the common config do not reach
            // them unless Init runs again.
            Base.Config.Common commonConfig = ConfigCore.Instance.CommonConfig;
            VitalityCostPerMission = commonConfig.VitalityCostPerMission;
            VitalityRecoverPeriod = commonConfig.VitalityRecoverPeriod;
            VitalityCostPerEliteMission = commonConfig.VitalityCostPerEliteMission;
            BuyRewardVitality = commonConfig.BuyRewardVitality;

            // Loaded separately from ConfigManager as a single VitalityCommon object, not an array
            // as the other config rows are.
            VitalityCommonConfig = ConfigManager.Instance.GetConfig<VitalityCommon>();
        }
    }
}
