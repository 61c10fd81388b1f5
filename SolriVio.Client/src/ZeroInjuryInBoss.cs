/*
 * Mission goal whose state comes from the current character's progress for the mission, stored
 * under this runtime class name. Progress 1 means failed, 0 processing, and any other value
 * success; the goal is achieved only on success.
 */
using SolriVio.Client;

namespace SolriVio.Client
{
	public class ZeroInjuryInBoss: MissionGoal
	{
		public ZeroInjuryInBoss()
		{
		}
		
		public override MissionGoalState GetMissionGoalState(int mission)
		{
			var character = GameWorld.Instance.CurrentCharacter;
			var missionGoalStatus = character.GetMissionGoalProgress(mission, GetType().Name);

			if (missionGoalStatus == 1) {
				return MissionGoalState.Failed;
			} else if (missionGoalStatus == 0) {
				return MissionGoalState.Processing;
			} else {
				return MissionGoalState.Success;
			}
		}
		
		public override bool IsAchieveMissionGoal(int mission)
		{
			return GetMissionGoalState(mission) == MissionGoalState.Success;
		}
	}
}
