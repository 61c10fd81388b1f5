/*
 * Command that resets the current character's mission event rewards when their info starts.
 */
namespace SolriVio.Client.Command
{
    public class MissionEventRewardsInfoStart
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ResetMissionEventRewards();
        }
    }
}
