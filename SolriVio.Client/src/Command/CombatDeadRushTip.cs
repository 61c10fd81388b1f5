/*
 * Raises the static OnExecute event with the source UID; when nothing is subscribed, Execute does
 * nothing.
 */
namespace SolriVio.Client.Command
{
	// 死亡并被救起
	public class CombatDeadRushTip
	{
		public CombatDeadRushTip()
		{
		}
		
		public static void Execute(string sourceUID)
		{
			if (OnExecute != null)
			{
				OnExecute(sourceUID);
			}
		}
		
		public delegate void CombatDeadRushTipHandler(string sourceUID);
		public static event CombatDeadRushTipHandler OnExecute;
	}
}
