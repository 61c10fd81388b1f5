/*
 * Asks the current character to end the dragon combat and collect its reward.
 */
namespace SolriVio.Client.Command
{
	public class DragonGetReward
	{
		public DragonGetReward()
		{
		}
		
		public static void Execute()
		{
			GameWorld.Instance.CurrentCharacter.DragonCombatEndAndGetReward();
		}
	}
}
