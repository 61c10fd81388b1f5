/*
 * Passes a combat-end result code to OnExecute subscribers, or does nothing when none are
 * attached.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 战斗结束
	/// </summary>
	public class CombatEnd
	{
		public delegate void CombatEndHandler(int result);
		public static event CombatEndHandler OnExecute;

		public static void Execute(int result)
		{
			if(OnExecute != null)
			{
				OnExecute (result);
			}
		}
	}
}
