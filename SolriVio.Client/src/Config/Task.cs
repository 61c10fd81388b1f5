/*
 * Config record for one task, registered under "Tasks" as an array and indexed by ID in TaskCore.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("Tasks", typeof(Task[]))]
    public class Task
    {
        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// A rule call such as "CompleteMission(12)" that the ITaskRule classes match with regular
        /// expressions to get a mission stage.
        /// </summary>
        private string complete_rule;
        public string CompleteRule
        {
            get { return complete_rule; }
            set { complete_rule = value; }
        }

        /// <summary>
        /// TaskCore sums these values to decide whether a task carries a bonus; it may be null.
        /// </summary>
        private Dictionary<string, int> bonus;
        public Dictionary<string, int> Bonus
        {
            get { return bonus; }
            set { bonus = value; }
        }

        /// <summary>
        /// Text template whose {Mission} placeholder the rule classes fill with a mission name.
        /// </summary>
        private string goal;
        public string Goal
        {
            get { return goal; }
            set { goal = value; }
        }

        private List<ItemBonusInfo> itemBonus;
        public List<ItemBonusInfo> ItemBonus
        {
            get { return itemBonus; }
            set { itemBonus = value; }
        }

        private string prompt;
        public string Prompt
        {
            get { return prompt; }
            set { prompt = value; }
        }

    }
}
