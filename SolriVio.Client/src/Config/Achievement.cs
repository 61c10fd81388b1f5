/*
 * Describes one achievement config entry, bound by ConfigClass to the Achievements name as an
 * array type. Every member is a plain read/write property with no validation.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("Achievements", typeof(Achievement[]))]
    public class Achievement
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int AchievementType { get; set; }
        public int AchievementTaskType { get; set; }
        public int Priority { get; set; }   //According this value to sort achievement in same type max:99
        public int CompleteValue { get; set; }
        public int RewardType { get; set; }
        public int ItemId { get; set; }
        public int Amount { get; set; }
        public string Describe { get; set; }
    }
}
