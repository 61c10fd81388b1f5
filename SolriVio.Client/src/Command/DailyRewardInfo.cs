/*
 * Passes the minute and duration values straight to the current character's
 * RefreshDailyRewardInfo.
 */
namespace SolriVio.Client.Command
{
    using SolriVio.Base;

    public class DailyRewardInfo
    {
        public static void Execute(int minute, int duration)
        {
            GameWorld.Instance.CurrentCharacter.RefreshDailyRewardInfo(minute, duration);
        }
    }
}
