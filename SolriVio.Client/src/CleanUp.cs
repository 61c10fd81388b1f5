/*
 * Judges a mission goal by comparing the current character's stored progress for this class name
 * against the mission's enemy steps minus its bosses, and shows that pair as a counter in the goal
 * text.
 */
namespace SolriVio.Client
{
    public class CleanUp : MissionGoal
    {
        public CleanUp()
        {
            
        }

        public override MissionGoalState GetMissionGoalState(int mission)
        {
            Character player = GameWorld.Instance.CurrentCharacter;
            int missionProgress = player.GetMissionGoalProgress(mission, GetType().Name);
            // Bosses are left out of the target: 10 enemy steps with 2 bosses gives 8, so progress
            // 7 is Processing and 8 or more is Success; a target of 0 is met by any non-negative
            // progress.
            int mosterCount = MissionCore.Instance.GetEnemyStepsCount(mission) - MissionCore.Instance.GetBossCount(mission);

            if (missionProgress < mosterCount)
                return MissionGoalState.Processing;

            return MissionGoalState.Success;
        }

        public override string GetGoalDesc(int mission, MissionType missionType)
        {
            if (missionType == MissionType.EliteMission)
                return base.GetGoalDesc(mission, missionType);

            Character player = GameWorld.Instance.CurrentCharacter;
            int missionProgress = player.GetMissionGoalProgress(mission, GetType().Name);
            int mosterCount = MissionCore.Instance.GetEnemyStepsCount(mission) - MissionCore.Instance.GetBossCount(mission);

            // Only the mission currently being played gets the "(progress/target)" counter; other
            // missions show the bare config text.
            if (player.CurrentMission != mission)
                return base.GetGoalDesc(mission, missionType);

            return base.GetGoalDesc(mission, missionType) + string.Format("({0}/{1})", missionProgress, mosterCount);
        }

        public override bool IsAchieveMissionGoal(int mission)
        {
            // Counts as achieved only once the progress reaches the full count, matching the state.
            return GetMissionGoalState(mission) == MissionGoalState.Success;
        }
    }
}
