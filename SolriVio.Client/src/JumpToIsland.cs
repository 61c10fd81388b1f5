/*
 * Maps the character's stored progress for this goal to a state: 1 is Failed, 0 is Processing and
 * any other value is Success. Only Success counts as achieved.
 */
namespace SolriVio.Client
{
    /// <summary>
    /// 跳转岛屿任务
    /// </summary>
    public class JumpToIsland : MissionGoal
    {
        public override MissionGoalState GetMissionGoalState(int mission)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Progress is keyed by the runtime class name, so a subclass reads it under its own
            // name.
            int state = character.GetMissionGoalProgress(mission,GetType().Name);
            if (state ==  1)
                return MissionGoalState.Failed;
            else if (state == 0)
                return MissionGoalState.Processing;

            return MissionGoalState.Success;
        }

        public override bool IsAchieveMissionGoal(int mission)
        {
            return this.GetMissionGoalState(mission) ==  MissionGoalState.Success;
        }
    }
}
