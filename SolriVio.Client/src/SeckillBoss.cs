/*
 * Goal whose state comes from a coded progress value and whose text is filled with the boss round
 * count from the elite or the normal mission core.
 */
namespace SolriVio.Client
{
    public class SeckillBoss : MissionGoal
    {
        public SeckillBoss()
        {
            
        }

        public override MissionGoalState GetMissionGoalState(int mission)
        {
            Character player = GameWorld.Instance.CurrentCharacter;
            int missionProgress = player.GetMissionGoalProgress(mission, GetType().Name);
            // Progress works as a code: 0 is Processing, 1 is Failed, and any other value, such as
            // 2 or -1, is Success.
            if (missionProgress == 1)
                return MissionGoalState.Failed;

            if (missionProgress == 0)
                return MissionGoalState.Processing;

            return MissionGoalState.Success;
        }

        public override string GetGoalDesc(int mission, MissionType missionType)
        {
            int roundCount = missionType == MissionType.EliteMission ? 
                EliteMissionCore.Instance.GetEliteBossRound(mission) :
                MissionCore.Instance.GetBossRound(mission);
            Character player = GameWorld.Instance.CurrentCharacter;
            string goalDesc = base.GetGoalDesc(mission, missionType);

            // The config text serves as a format string with {0} for the round count; with 3
            // rounds, "within {0} rounds" becomes "within 3 rounds".
            return string.Format(goalDesc, roundCount);
        }

        public override bool IsAchieveMissionGoal(int mission)
        {
            return GetMissionGoalState(mission) == MissionGoalState.Success;
        }
    }
}
