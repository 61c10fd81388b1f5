/*
 * Updates one shop slot on the current character with shop id, item id and amount; the int shop
 * type is cast to ShopType, and a missing character skips the update.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class RefreshShopInfos
    {
        public RefreshShopInfos()
        {
        }

        public static void Execute(int shopType, int index, int shopId, int itemId, int itemAmount)
        {
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null) {
				return;
			}
			character.RefreshShopItem((ShopType)shopType, index, shopId, itemId, itemAmount);
        }
    }
}
