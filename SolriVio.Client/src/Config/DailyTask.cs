/*
 * Defines one daily task entry in the configuration. The attribute registers it under the name
 * DailyTasks as an array type, and DailyTaskCore reads it as an array of these entries.
 */
using System.Collections.Generic;
using SolriVio.Base;
namespace SolriVio.Client.Config
{
    [ConfigClass("DailyTasks", typeof(DailyTask[]))]
    public class DailyTask
    {
        private int dailyType;
        /// <summary>
        /// This is stored as a plain int, and DailyTaskCore casts it to the DailyTaskType enum to
        /// use as its lookup key.
        /// </summary>
        public int DailyTaskType { get { return dailyType; } set { dailyType = value; } }

        private int times;
        public int Times { get { return times; } set { times = value; } }

        private List<DailyTaskReward> rewards;
        public List<DailyTaskReward> Rewards { get { return rewards; } set { rewards = value; } }

        private string describe;
        public string Describe { get { return describe; } set { describe = value; } }

        private string name;
        public string Name { get { return name; } set { name = value; } }

        private string icon;
        public string Icon { get { return icon; } set { icon = value; } }

        private string function;
        public string Function { get { return function; } set { function = value; } }
    }

    /// <summary>
    /// Each reward entry is a plain triple of numbers, with no defaults or checks beyond what the
    /// config loader fills in.
    /// </summary>
    public class DailyTaskReward
    {
        public int RewardType;
        public int Id;
        public int Amount;
    }
}
