/*
 * Goal that fails as soon as the stored progress is above zero and otherwise stays in progress; it
 * never reports Success, and achievement stays the base false.
 */
namespace SolriVio.Client
{
    public class NeverLose : MissionGoal
    {
        public NeverLose()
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
