/*
 * Announces a combatant joining the battlefield by forwarding its identity, camp, leader flag,
 * surface, HP and rage pairs, levels, formation slot and position unchanged to OnExecute
 * subscribers, if there are any.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class EnterBattlefield
	{
		public delegate void EnterBattlefieldHandler(string sourceUID, string name, int camp, int combatantType, bool isLeader, uint surface, int hp, int maxHp, int rage, int maxRage, int hallowPowerLv, int starLevel, int formation, float[] position);
		public static event EnterBattlefieldHandler OnExecute;

		public static void Execute(string sourceUID, string name, int camp, int combatantType, bool isLeader, uint surface, int hp, int maxHp, int rage, int maxRage, int hallowPowerLv, int starLevel, int formation, float[] position)
		{
			if(OnExecute != null)
			{
				OnExecute (sourceUID, name, camp, combatantType, isLeader, surface, hp, maxHp, rage, maxRage, hallowPowerLv, starLevel, formation, position);
			}
		}
	}
}
