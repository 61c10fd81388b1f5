/*
 * A mission goal whose state query returns MissionGoalState.Failed for every mission argument.
 */
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client
{
	public class CompleteEliteMission : MissionGoal
	{
		public CompleteEliteMission()
		{
		}

		public override MissionGoalState GetMissionGoalState(int mission)
		{
			return MissionGoalState.Failed;
		}
	}
}
