/*
 * Casts the raw int task type and completion type to their enums and forwards the achievement
 * update to the current character.
 */
namespace SolriVio.Client.Command
{
    using SolriVio.Base;
    using SolriVio.RoundCombat;

    public class AchievementInfo
    {
        public static void Execute(int taskType, int id, int progress, int completeType)
        {
            GameWorld.Instance.CurrentCharacter.RefreshAchievementInfo((AchievementTaskType)taskType, id, progress
                ,(AchievementCompleteType)completeType);
        }
    }
}
