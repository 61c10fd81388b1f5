/*
 * Asks the current character to clear the dragon cooling time.
 */
namespace SolriVio.Client.Command
{
	public class DragonClearCoolingTime
	{
		public DragonClearCoolingTime()
		{
		}
		
		public static void Execute()
		{
			GameWorld.Instance.CurrentCharacter.DragonClearCoolingTime();
		}
	}
}
