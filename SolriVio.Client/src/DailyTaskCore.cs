/*
 * Turns the daily task configuration array into a lookup keyed by task type and answers queries
 * for a single type. Init must run once before the getters are used; until then every lookup takes
 * its not-found path. When a type is missing, the numeric getter returns -1, the text getters
 * return empty strings, and GetRewards returns null.
 */
using System.Collections.Generic;
using SolriVio.Client.Config;
using SolriVio.Base;
namespace SolriVio.Client
{
    public class DailyTaskCore
    {
        private static readonly DailyTaskCore instance = new DailyTaskCore();
        public static DailyTaskCore Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Holds one entry per task type. When the config repeats a type, the first entry read is
        /// the one kept.
        /// </summary>
        private Dictionary<DailyTaskType, DailyTask> allDailyTaskType;
       
        private DailyTaskCore()
        {
            allDailyTaskType = new Dictionary<DailyTaskType, DailyTask>();
        }

        public void Init()
        {
            buildDialyTaskConfig();
        }

       

        /// <summary>
        /// The -1 result marks an unknown type, so callers can tell it apart from a configured
        /// count of 0.
        /// </summary>
        public int GetCompleteTimes(DailyTaskType type)
        {
            if (!allDailyTaskType.ContainsKey(type))
            {
                return -1;
            }
            return allDailyTaskType[type].Times;
        }

       

        public string GetDescribe(DailyTaskType type)
        {
            if (!allDailyTaskType.ContainsKey(type))
            {
                return string.Empty;
            }
            return allDailyTaskType[type].Describe;
        }

        public string GetName(DailyTaskType type)
        {
            if (!allDailyTaskType.ContainsKey(type))
            {
                return string.Empty;
            }
            return allDailyTaskType[type].Name;
        }

        public string GetFunction(DailyTaskType type)
        {
            if (!allDailyTaskType.ContainsKey(type))
            {
                return string.Empty;
            }
            return allDailyTaskType[type].Function;
        }

        public string GetIcon(DailyTaskType type)
        {
            if (!allDailyTaskType.ContainsKey(type))
            {
                return string.Empty;
            }
            return allDailyTaskType[type].Icon;
        }

       
        /// <summary>
        /// This hands back the configured list itself, so changes made by a caller show up in every
        /// later lookup.
        /// </summary>
        public List<DailyTaskReward> GetRewards(DailyTaskType type)
        {
            if (!allDailyTaskType.ContainsKey(type))
            {
                return null;
            }
            return allDailyTaskType[type].Rewards;
        }

        /// <summary>
        /// The result is a new list, so callers can change it without touching the lookup. It holds
        /// each key once, and it is empty when Init has not run or the config had no entries.
        /// </summary>
        public List<DailyTaskType> GetAllDailyTaskType()
        {
            if (allDailyTaskType == null)
            {
                return null;
            }
            List<DailyTaskType> list = new List<DailyTaskType>();
            foreach (DailyTaskType type in allDailyTaskType.Keys)
            {
                if (list.Contains(type))
                {
                    continue;
                }
                list.Add(type);
            }
            return list;
        }

        /// <summary>
        /// If this runs again, entries already in the lookup stay in place. Only types not yet
        /// present are added.
        /// </summary>
        private void buildDialyTaskConfig()
        {
            Config.DailyTask[] dailyTasks = Base.ConfigManager.Instance.
                GetConfig<Config.DailyTask[]>();
            foreach (Config.DailyTask task in dailyTasks)
            {
               
                if (!allDailyTaskType.ContainsKey((DailyTaskType)task.DailyTaskType))
                {
                    allDailyTaskType.Add((DailyTaskType)task.DailyTaskType, task);
                }
            }
        }
    }
}
