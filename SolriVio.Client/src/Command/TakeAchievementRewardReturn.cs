/*
 * Raises OnAchievementTaken with the achievement id from the reply; with no subscriber, the reply
 * has no effect.
 */
namespace SolriVio.Client.Command
{
    public class TakeAchievementRewardReturn
    {
        public delegate void TakeAchievementRewardHandler(int id);

        public static event TakeAchievementRewardHandler OnAchievementTaken;

        public static void Execute(int id)
        {
            if (OnAchievementTaken != null)
                OnAchievementTaken(id);
        }
    }
}
