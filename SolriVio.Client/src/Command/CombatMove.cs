/*
 * Relays a combatant's move, its UID and target x and y coordinates, to OnExecute subscribers;
 * without subscribers it is ignored.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 战斗移动
	/// </summary>
	public class CombatMove
	{
		public delegate void CombatMoveHandler(string sourceUID, float x, float y);
		public static event CombatMoveHandler OnExecute;

		public static void Execute(string sourceUID, float x, float y)
		{
			if(OnExecute != null)
			{
				OnExecute (sourceUID, x, y);
			}
		}
	}
}
