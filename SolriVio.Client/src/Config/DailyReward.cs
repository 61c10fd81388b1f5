/*
 * Config row, loaded as an array under DailyReward, that pairs a minute count with a gem amount.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("DailyReward", typeof(DailyReward[]))]
    public class DailyReward
    {
        public int Minute { get; set; }
        public int Gem { get; set; }
    }
}
