/*
 * Asks the current character to advance its dragon state to the next day.
 */
namespace SolriVio.Client.Command
{
	public class DragonNextDay
	{
		public DragonNextDay()
		{
		}
		
		public static void Execute()
		{
			GameWorld.Instance.CurrentCharacter.DragonNextDay();
		}
	}
}
