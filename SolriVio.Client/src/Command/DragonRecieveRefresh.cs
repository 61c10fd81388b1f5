/*
 * Casts the type number to DragonType and passes it with the monster group to the character.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class DragonRecieveRefresh
	{
		public DragonRecieveRefresh()
		{
		}
		
		public static void Execute(int type, int monsterGroup)
		{
			GameWorld.Instance.CurrentCharacter.RefreshDragon((DragonType)type, monsterGroup);
		}
	}
}
