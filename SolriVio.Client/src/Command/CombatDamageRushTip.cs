/*
 * Raises a static event with the source UID so subscribers can react, and does nothing without
 * subscribers.
 */
namespace SolriVio.Client.Command
{
	public class CombatDamageRushTip
	{
		public static event CombatDamageRushTipHandler OnExecute;
		public delegate void CombatDamageRushTipHandler(string sourceUID);


		public static void Execute(string sourceUID)
		{
            if (OnExecute != null)
            {
                OnExecute(sourceUID);
            }
		}
	}
}
