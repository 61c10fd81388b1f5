/*
 * Exposes game-wide tuning values as auto-properties with private setters. Nothing in the class
 * assigns them, so each stays at its default of 0, 0f or null until set from outside the public
 * API, for example through reflection. The class has no methods or checks, so no range or relation
 * between values is enforced here.
 */
using System.Collections.Generic;

namespace SolriVio.Base.Config
{
    /// <summary>
    /// Links the key "Common" to this type; no code inside the class reads the attribute.
    /// </summary>
    [ConfigClass("Common", typeof(Common))]
    public class Common
    {
        /// <summary>
        /// Only the class itself can set this or any other property in normal code, so callers
        /// cannot change the values through these properties.
        /// </summary>
        public int VitalityCostPerMission
        {
            get;
            private set;
        }

        public int VitalityCostPerEliteMission
        {
            get;
            private set;
        }

        public int VitalityRecoverPeriod
        {
            get;
            private set;
        }

        public int MaxGoddessLevel
        {
            get;
            private set;
        }

        public int MaxCharacterLevel
        {
            get;
            private set;
        }

        public int MaxEquipmentQualityLevel
        {
            get;
            private set;
        }

        public int MaxPetStarLevel
        {
            get;
            private set;
        }

        public int MaxCharacterStarLevel
        {
            get;
            private set;
        }

        public int InitialMaxRage
        {
            get;
            private set;
        }

        public int MaxVitality
        {
            get;
            private set;
        }

        public int MaxMissionGem
        {
            get;
            private set;
        }

        public int MaxMissionDropRandom
        {
            get;
            private set;
        }

        public int ChallengeTimesPerEliteMission
        {
            get;
            private set;
        }

        public int MaxDivinityLevel
        {
            get;
            private set;
        }

        public int SkillUpgradeCostBlueSoul
        {
            get;
            private set;
        }

        public int MaxHonorLevel
        {
            get;
            private set;
        }

        public int GalaxyUpgradeInterval
        {
            get;
            private set;
        }

        public int RageIncreasedByAttack
        {
            get;
            private set;
        }

        public int DivinityUpgradeRage
        {
            get;
            private set;
        }

        public int GoddessRoundRage
        {
            get;
            private set;
        }

        public int LeaveCombatRoundCounter
        {
            get;
            private set;
        }

        public int MaxMissionGemForHallowPower
        {
            get;
            private set;
        }

        public int MaxEliteMissionGemForHallowPower
        {
            get;
            private set;
        }

        public int NewDayFlagHour
        {
            get;
            private set;
        }

        public int SatanRoundRage
        {
            get;
            private set;
        }

        public int SatanRound
        {
            get;
            private set;
        }

        /// <summary>
        /// One of just two float values, with ShowAutoTaskTime; every other property is int except
        /// the list CloseServerNoticeTimes.
        /// </summary>
        public float BossModelScale
        {
            get;
            private set;
        }

        public int CombatSpeedLimitLevel
        {
            get;
            private set;
        }
        
        public int AutoSkillUnlockLevel
        {
            get;
            private set;
        }

        public int BuyRewardVitality
        {
            get;
            private set;
        }

        public float ShowAutoTaskTime
        {
            get;
            private set;
        }

        public int RefreshRealTimeLogIntervalTime
        {
            get;
            private set;
        }

        public int MaxCharactersInCitytown
        {
            get;
            private set;
        }

        public int MaxMissionCleanUpTimes
        {
            get;
            private set;
        }

        /// <summary>
        /// Has no initializer, so it reads null until assigned; the getter hands out the list
        /// itself, so a caller can still add or remove entries even though the reference cannot be
        /// replaced from outside.
        /// </summary>
        public List<int> CloseServerNoticeTimes
        {
            get;
            private set;
        }

        //最大的探险次数
        public int MaxExploreTimes
        {
            // As with every other value here, nothing ties this to ExploreTimesRecoverPeriod or
            // keeps it positive.
            get;
            private set;
        }

        //探险次数恢复的时间
        public int ExploreTimesRecoverPeriod
        {
            get;
            private set;
        }

    }
}
