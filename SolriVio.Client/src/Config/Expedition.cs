/*
 * Holds one expedition config record of integer tuning values for stages, steps and rewards. Every
 * property has a private setter, so code outside the class can read the values but not assign
 * them.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config {
    /// <summary>
    /// Unlike the array-typed configs, this attribute names the Expedition type itself, so the
    /// config is a single record rather than a list.
    /// </summary>
    [ConfigClass ("Expedition", typeof(Expedition))]
    public class Expedition {
        /// <summary>
        /// Each backing field stays 0 until it is set. Nothing here checks a range, or how these
        /// values relate to one another.
        /// </summary>
        private int mStageTimes;
        private int mStageBase;
        private int mStepTimes;
        private int mMaxStage;
        private int mStepRewardBase;
        private int mStepRewardTimes;
        private int mBossRewardTimes;
        private int mExpeditionRewardTimes;

        /// <summary>
        /// This property and the ones after it only expose their backing fields; none of them
        /// validates or derives its value.
        /// </summary>
        public int StageTimes {
            get {
                return mStageTimes;
            }
            private set {
                mStageTimes = value;
            }
        }

        public int StageBase {
            get {
                return mStageBase;
            }
            private set {
                mStageBase = value;
            }
        }


        public int StepTimes {
            get {
                return mStepTimes;
            }
            private set {
                mStepTimes = value;
            }
        }

        public int MaxStage {
            get {
                return mMaxStage;
            }
            private set {
                mMaxStage = value;
            }
        }

        public int StepRewardBase {
            get {
                return mStepRewardBase;
            }
            private set {
                mStepRewardBase = value;
            }
        }

        public int StepRewardTimes {
            get {
                return mStepRewardTimes;
            }
            private set {
                mStepRewardTimes = value;
            }
        }

        public int BossRewardTimes {
            get {
                return mBossRewardTimes;
            }
            private set {
                mBossRewardTimes = value;
            }
        }

        public int ExpeditionRewardTimes {
            get {
                return mExpeditionRewardTimes;
            }
            private set {
                mExpeditionRewardTimes = value;
            }
        }
    }
}
