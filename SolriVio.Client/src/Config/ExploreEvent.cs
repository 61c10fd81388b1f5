/*
 * Config record, loaded from the "ExploreEvents" array, for one explore event. ExploreCore keys
 * records by ID, returns Dialog as the event text, and uses ModelName, ItemType and RewardType to
 * choose which model to show.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("ExploreEvents", typeof(ExploreEvent[]))]
    public class ExploreEvent
    {
        /// <summary>
        /// Must be unique across records, because ExploreCore.Init adds each ID to a dictionary and
        /// a repeated ID throws.
        /// </summary>
        private int __id;
        public int ID
        {
            get { return __id; }
            set { __id = value; }
        }

        private ItemType __itemType;
        public ItemType ItemType
        {
            get { return __itemType; }
            set { __itemType = value; }
        }
        
        private RewardType __rewardType;
        public RewardType RewardType
        {
            get { return __rewardType; }
            set { __rewardType = value; }
        }

        /// <summary>
        /// When non-empty, this name is returned as is, and the ItemType and RewardType checks in
        /// ExploreCore are skipped.
        /// </summary>
        private string __modelName;
        public string ModelName
        {
            get { return __modelName; }
            set { __modelName = value; }
        }

        private int __weight;
        public int Weight
        {
            get { return __weight; }
            set { __weight = value; }
        }

        private int __amount;
        public int Amount
        {
            get { return __amount; }
            set { __amount = value; }
        }

        private string __dialog;
        public string Dialog
        {
            get { return __dialog; }
            set { __dialog = value; }
        }
    }
}
