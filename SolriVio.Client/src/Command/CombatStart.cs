/*
 * Casts the incoming integer combat type and source to their enums and raises OnExecute with them;
 * integers outside the defined enum members pass through unchecked.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 战斗开始
	/// </summary>
	public class CombatStart
	{
		public delegate void CombatStartHandler(RoundCombatType combatType, CombatSource combatSource);
		public static event CombatStartHandler OnExecute;

		public static void Execute(int combatType, int combatSource)
		{
			if(OnExecute != null)
			{
				OnExecute ((RoundCombatType)combatType, (CombatSource)combatSource);
			}
		}
	}
}
