/*
 * Casts the type number to DragonType and passes it with the monster group to the current
 * character.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class DragonCombatEnd
	{
		public DragonCombatEnd()
		{
		}
		
		public static void Execute(int type, int monsterGroup)
		{
			GameWorld.Instance.CurrentCharacter.DragonCombatEndAndOpenCoolingTime((DragonType)type, monsterGroup);
		}
	}
}
