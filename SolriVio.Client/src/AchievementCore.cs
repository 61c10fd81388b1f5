/*
 * Builds lookup tables from the Achievement config array and answers queries about achievements by
 * id or by task type. Until Init runs, every getter returns its fallback: -1, null, None or an
 * empty string. Configs are grouped by task type. Within each type, the lowest Priority gives the
 * type's starting id, and achievements are chained in ascending Priority so that GetNextId walks
 * that type's sequence. GetDescribe fills each config's Describe format string with a value chosen
 * per task type, some of which come from other core singletons.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class AchievementCore
    {
        #region Instance
        public static AchievementCore Instance
        {
            get { return _instance; }
        }
        readonly static AchievementCore _instance = new AchievementCore();
        #endregion

        /// <summary>
        /// Maps a task type to the id of its lowest-Priority achievement, which is where that
        /// type's chain starts.
        /// </summary>
        private Dictionary<AchievementTaskType, int> allTaskTypeInitId;
        /// <summary>
        /// Maps an achievement id to the id of the next achievement of the same task type in
        /// ascending Priority; the last one in each chain has no entry, so GetNextId gives -1 for
        /// it.
        /// </summary>
        private Dictionary<int, int> allAchievementNextId;
        /// <summary>
        /// Maps an id to its config; only the first config read for an id is stored.
        /// </summary>
        private Dictionary<int, Config.Achievement> allAchievementConfigs;

        private AchievementCore()
        {
            allTaskTypeInitId = new Dictionary<AchievementTaskType, int>();
            allAchievementNextId = new Dictionary<int, int>();
            allAchievementConfigs = new Dictionary<int, Config.Achievement>();
        }

        /// <summary>
        /// Fills all three tables from ConfigManager; call it before any getter.
        /// </summary>
        public void Init()
        {
            buildAchievementConfig();
        }

        #region Interface
        public int GetCompleteValue(int id)
        {
            if (allAchievementConfigs.ContainsKey(id))
                return allAchievementConfigs[id].CompleteValue;
            return -1;
        }

        public Config.Achievement GetConfig(int id)
        {
            if (allAchievementConfigs.ContainsKey(id))
                return allAchievementConfigs[id];
            return null;
        }

        public int GetNextId(int id)
        {
            if (allAchievementNextId.ContainsKey(id))
                return allAchievementNextId[id];
            return -1;
        }

        public int GetPriority(int id)
        {
            if (allAchievementConfigs.ContainsKey(id))
                return allAchievementConfigs[id].Priority;
            return -1;
        }

        /// <summary>
        /// Lists only the task types that occur in the loaded configs, including None if a config
        /// carries it. GetAllAchievementTaskTypes instead lists every enum value except None,
        /// whether configured or not.
        /// </summary>
        public List<AchievementTaskType> GetAllActionAchievementTaskTypes()
        {
            List<AchievementTaskType> types = new List<AchievementTaskType>();
            foreach (AchievementTaskType type in allTaskTypeInitId.Keys)
            {
                if (!types.Contains(type))
                    types.Add(type);
            }

            return types;
        }

        public List<AchievementTaskType> GetAllAchievementTaskTypes()
        {
            List<AchievementTaskType> types = new List<AchievementTaskType>();
            foreach (AchievementTaskType type in Enum.GetValues(typeof(AchievementTaskType)))
            {
                if (type == AchievementTaskType.None || types.Contains(type))
                    continue;
                types.Add(type);
            }

            return types;
        }

        public AchievementTaskType GetAchievementTaskType(int id)
        {
            if (allAchievementConfigs.ContainsKey(id))
                return (AchievementTaskType)allAchievementConfigs[id].AchievementTaskType;
            return AchievementTaskType.None;
        }

        public int GetAchievementInitId(AchievementTaskType type)
        {
            if (allTaskTypeInitId.ContainsKey(type))
                return allTaskTypeInitId[type];
            return -1;
        }

        /// <summary>
        /// Describe is a composite format string, and the argument passed to it depends on the task
        /// type.
        /// </summary>
        public string GetDescribe(int id)
        {
            if (!allAchievementConfigs.ContainsKey(id))
                return string.Empty;

            string describe = allAchievementConfigs[id].Describe;

            AchievementTaskType type = (AchievementTaskType)allAchievementConfigs[id].AchievementTaskType;
            if (type == AchievementTaskType.HonorToValue)
            {
                // Here CompleteValue is treated as an honor rank level and replaced by that
                // honor's name.
                string ColorAndTitle = HonorCore.Instance.GetHonorNameByHonorRankLv(allAchievementConfigs[id].CompleteValue);
                return string.Format(describe, ColorAndTitle);
            }
            else if (type == AchievementTaskType.UpDivinityLevelToValue)
            {
                string ColorAndTitle = Formulas.CalcDivinityRank(allAchievementConfigs[id].CompleteValue).ToString();
                // Two arguments are passed: the divinity rank as {0} and the divinity level as
                // {1}, both computed by Formulas from CompleteValue.
                return string.Format(describe, ColorAndTitle, Formulas.CalcDivinityLevel(allAchievementConfigs[id].CompleteValue));
            }
            else if (type == AchievementTaskType.MissionCompleteId)
            {
                // Here CompleteValue is a mission id, and the mission's caption name is printed.
                string CaptionName = MissionCore.Instance.GetMissionCaptionName(allAchievementConfigs[id].CompleteValue);
                return string.Format(describe, CaptionName);
            }
            else if (type == AchievementTaskType.EliteMissionCompleteId)
            {
                return string.Format(describe, EliteMissionCore.Instance.GetEliteMissionName(allAchievementConfigs[id].CompleteValue));
            }
            else if (type == AchievementTaskType.MissionSectionCompleteId)
            {
                return string.Format(describe, MissionCore.Instance.GetMissionNameByStage(allAchievementConfigs[id].CompleteValue));
            }
            else if (type == AchievementTaskType.HeroAmountToValue)
            {
                // Prints one less than CompleteValue: a CompleteValue of 5 is shown as 4.
                return string.Format(describe, allAchievementConfigs[id].CompleteValue - 1);
            }
            else
            {
                // Every other task type prints CompleteValue itself as {0}.
                return string.Format(describe, allAchievementConfigs[id].CompleteValue);
            }
        }
        #endregion

        #region Inner
        /// <summary>
        /// Runs three passes. The first stores configs by id and groups them per task type. The
        /// second picks each type's starting id. The third sorts each group and links consecutive
        /// ids.
        /// </summary>
        private void buildAchievementConfig()
        {
            //task -> sortedConfigs
            Dictionary<AchievementTaskType, List<Config.Achievement>> taskAchievements = new Dictionary<AchievementTaskType, List<Config.Achievement>>();

            Config.Achievement[] achievements = ConfigManager.Instance.GetConfig<Config.Achievement[]>();
            foreach (var achievement in achievements)
            {
                // When two configs share an id, the first one is kept and later ones are ignored.
                if (!allAchievementConfigs.ContainsKey(achievement.Id))
                    allAchievementConfigs.Add(achievement.Id, achievement);

                // The config stores the task type as an int, and it is cast to the enum without
                // any range check.
                AchievementTaskType taskType = (AchievementTaskType)achievement.AchievementTaskType;
                if (!taskAchievements.ContainsKey(taskType))
                    taskAchievements.Add(taskType, new List<Config.Achievement>());
                if (!taskAchievements[taskType].Contains(achievement))
                    taskAchievements[taskType].Add(achievement);
            }

            // Keeps the id with the smallest Priority for each type. For example, if a type shows
            // Priority 3 first and then Priority 1, the starting id switches to the Priority 1
            // config. On equal Priority nothing is replaced, so the config enumerated first wins.
            foreach (var achievement in allAchievementConfigs.Values)
            {
                AchievementTaskType type = (AchievementTaskType)achievement.AchievementTaskType;
                // The first config seen for a type seeds the entry; the comparison below then
                // skips it because the ids match.
                if (!allTaskTypeInitId.ContainsKey(type))
                    allTaskTypeInitId.Add(type, achievement.Id);
                if (allTaskTypeInitId[type] != achievement.Id && allAchievementConfigs.ContainsKey(allTaskTypeInitId[type])
                    && achievement.Priority < allAchievementConfigs[allTaskTypeInitId[type]].Priority)
                    allTaskTypeInitId[type] = achievement.Id;
            }

            foreach (List<Config.Achievement> achievementList in taskAchievements.Values)
            {
                // Sorts by ascending Priority. For example, ids 10, 11 and 12 with priorities 1, 2
                // and 5 link 10 to 11 and 11 to 12, and 12 gets no next id.
                achievementList.Sort((a1, a2) => { return a1.Priority.CompareTo(a2.Priority); });
                // The Count - 1 bound leaves the last entry without a successor, and a type with a
                // single achievement adds no links.
                for (int i = 0; i < achievementList.Count - 1; i++)
                {
                    // Dictionary.Add throws on a repeated key, so each id must appear exactly once
                    // across all the grouped lists.
                    allAchievementNextId.Add(achievementList[i].Id, achievementList[i+1].Id);
                }
            }
        }
        #endregion
    }
}
