/*
 * Reorders the received values into RefreshDragonData's parameter order, casts the type number to
 * DragonType, and hands them to the current character.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class DragonRecieveData
	{
		public DragonRecieveData()
		{
		}
		
		public static void Execute(bool isCooling, int deltaTime, int challengeTimes, int totalGem, int type, int monsterGroup)
		{
			GameWorld.Instance.CurrentCharacter.RefreshDragonData(challengeTimes, deltaTime, totalGem, (DragonType)type, isCooling, monsterGroup);
		}
	}
}
