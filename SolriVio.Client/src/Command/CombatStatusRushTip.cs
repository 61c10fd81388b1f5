/*
 * Raises OnExecute with the source UID and status name; when nothing is subscribed, Execute does
 * nothing.
 */
namespace SolriVio.Client.Command
{
	public class CombatStatusRushTip
	{
		public static void Execute(string sourceUID, string statusName)
		{
			if (OnExecute != null)
			{
				OnExecute(sourceUID, statusName);
			}
		}
		
		public delegate void CombatStatusRushTipHandler(string sourceUID, string statusName);
		public static event CombatStatusRushTipHandler OnExecute;
	}
}
