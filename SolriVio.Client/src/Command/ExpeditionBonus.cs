/*
 * Hands the strength-of-faith bonus of an expedition to the current character.
 */
namespace SolriVio.Client.Command
{
	public class ExpeditionBonus
	{
		public static void Execute (int strengthOfFaith)
		{
			GameWorld.Instance.CurrentCharacter.DoExpeditionBonus (strengthOfFaith);
		}
	}
}
