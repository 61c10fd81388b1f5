/*
 * Raises the parameterless OnExecute event, if anyone subscribed, whenever a mission stage starts.
 */
namespace SolriVio.Client.Command
{
	public class MissionStart
	{
		public delegate void MissionStartHandler ();
		public static event MissionStartHandler OnExecute;

		public static void Execute (int missionStage)
		{
			if (OnExecute != null)
				OnExecute ();
		}
	}
}
