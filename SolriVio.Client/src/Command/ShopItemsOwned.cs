/*
 * Passes a shop type and the list of owned slot indexes to the current character's
 * RefreshCharacterBuyItems.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.Client.Command;

namespace SolriVio.Client.Command
{
	public class ShopItemsOwned
	{
		public ShopItemsOwned()
		{
		}

        public static void Execute(ShopType shopType, List<int> indexes)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			// Returning here discards the index list when no character is loaded.
			if (character == null) {
				return;
			}
			character.RefreshCharacterBuyItems(shopType, indexes);
		}
	}
}
