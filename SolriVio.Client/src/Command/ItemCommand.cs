using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 更新物品信息
    /// </summary>
    public class Items
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="items">物品集合</param>
        public static void Execute(Dictionary<int, int> items)
        {
            // Assumes a current character exists; this throws if commands arrive before one is
            // set.
            GameWorld.Instance.CurrentCharacter.RefreshItems(items);
        }
    }

    /// <summary>
    /// 刷新物品信息
    /// </summary>
    public class UpdateItem
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <param name="num">物品数量</param>
        public static void Execute(int itemId, int num)
        {
            // Sets num as the item's count without a delta check; zero is passed on to RefreshItem
            // as given.
            GameWorld.Instance.CurrentCharacter.RefreshItem(itemId, num);
        }
    }
}
