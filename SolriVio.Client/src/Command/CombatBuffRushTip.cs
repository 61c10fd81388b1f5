/*
 * Raises OnExecute with the source UID and buff type; when no handler is subscribed, Execute does
 * nothing.
 */
namespace SolriVio.Client.Command
{
	public class CombatBuffRushTip
	{
		public static void Execute(string sourceUID, int buffType)
		{
			if (OnExecute != null)
			{
				OnExecute(sourceUID, buffType);
			}
		}
		
		public delegate void CombatBuffRushTipHandler(string sourceUID, int buffType);
		public static event CombatBuffRushTipHandler OnExecute;
    }
}
