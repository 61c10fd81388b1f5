/*
 * Asks the current character to refresh items for one shop type, returning early when no character
 * exists.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class RefreshShopItems
	{
		public RefreshShopItems()
		{
		}

		public static void Execute(int shopType)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null) {
				return;
			}
			character.RefreshShopItems((ShopType)shopType);
		}
	}
}
