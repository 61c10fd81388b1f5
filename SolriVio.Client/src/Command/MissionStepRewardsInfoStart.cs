/*
 * Command that resets the current character's mission step rewards when their info starts.
 */
namespace SolriVio.Client.Command
{
    public  class MissionStepRewardsInfoStart
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ResetMissionStepRewards();
        }
    }
}
