/*
 * Relays a combat attack, given by source UID and cast ID with its damage and extra-damage maps,
 * to the subscribers of the static OnExecute event; with no subscribers the call does nothing.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 战斗棒打
	/// </summary>
	public class CombatAttack
	{
		public delegate void CombatAttackHandler(string sourceUID, int castID, Dictionary<string, int> damageInfo, Dictionary<string, int> extraDamageInfo);
		public static event CombatAttackHandler OnExecute;

		public static void Execute(string sourceUID, int castID, Dictionary<string, int> damageInfo, Dictionary<string, int> extraDamageInfo)
		{
			if(OnExecute != null)
			{
				OnExecute (sourceUID, castID, damageInfo, extraDamageInfo);
			}
		}
	}
}
