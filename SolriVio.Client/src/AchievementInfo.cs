/*
 * Holds one achievement's client-side state: its id, progress, completion type and task type.
 * IsAllocation is set to true by the constructor, and SetUnAllocation clears it; the field is also
 * public and can be written directly.
 */
using SolriVio.Base;

namespace SolriVio.Client
{
    public class AchievementInfo
    {
        #region Custom 
        public int Id;
        public int Progress;
        public AchievementCompleteType CompleteType;
        public AchievementTaskType TaskType;
        public bool IsAllocation;
        #endregion

        public AchievementInfo(int id, int progress, AchievementCompleteType completeType,
            AchievementTaskType taskType)
        {
            Id = id; Progress = progress; CompleteType = completeType; TaskType = taskType; IsAllocation = true;
        }

        public void SetUnAllocation()
        {
            IsAllocation = false;
        }
    }
}
