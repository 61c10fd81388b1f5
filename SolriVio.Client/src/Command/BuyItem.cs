/*
 * Forwards a purchase at a slot index to the current character, casting the integer shop type to
 * ShopType.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class BuyItem
	{
		public BuyItem()
		{
		}

		public static void Execute(int index, int shopType)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			// No character loaded means the purchase result is dropped.
			if (character == null) {
				return;
			}
			character.BuyItem(index, (ShopType)shopType);
		}
	}
}
