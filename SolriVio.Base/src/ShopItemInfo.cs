
namespace SolriVio.Base
{
    /// <summary>
    /// 商店的道具信息
    /// </summary>
    public class ShopItemInfo
    {
        /// <summary>
        /// 商店的ID
        /// </summary>
        public int ShopId;
        /// <summary>
        /// 道具的ID
        /// </summary>
        public int ItemId;
        /// <summary>
        /// 道具的数量
        /// </summary>
        public int ItemAmount;

        /// <summary>
        /// The values are stored as given. An amount of zero or less is not rejected here.
        /// </summary>
        public ShopItemInfo(int shopId,int itemId,int itemAmount)
        {
            this.ShopId = shopId;
            this.ItemId = itemId;
            this.ItemAmount = itemAmount;
        }
    }
}
