/*
 * Goal that reads the current character's progress for this class name and turns Failed once it is
 * above zero; otherwise it stays Processing and never becomes Success.
 */
using SolriVio.Message;

namespace SolriVio.Client
{
    public class ZeroInjury : MissionGoal
    {
        public ZeroInjury()
        {
            
        }

        public override MissionGoalState GetMissionGoalState(int mission)
        {
            Character player = GameWorld.Instance.CurrentCharacter;
            int missionProgress = player.GetMissionGoalProgress(mission, GetType().Name);

            if (missionProgress > 0)
                return MissionGoalState.Failed;

            return MissionGoalState.Processing;
        }
    }
}
