/*
 * Holds one daily task's progress and whether its reward has been collected.
 */
namespace SolriVio.Client
{
    public class DailyTaskInfo
    {
        public int Progress;
        public bool HasRecieveReward;
        public DailyTaskInfo(int progress, bool hasRecieveReward)
        {
            Progress = progress;
            HasRecieveReward = hasRecieveReward;
        }
    }
}
