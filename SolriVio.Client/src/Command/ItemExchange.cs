/*
 * Asks the current character to exchange an item, returning silently when no character is loaded.
 */
namespace SolriVio.Client.Command
{
	public class ItemExchange
	{
		public ItemExchange()
		{
		}

		public static void Execute(int itemId)
		{
			var character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			
			character.DoItemExchange(itemId);
		}
	}
}
