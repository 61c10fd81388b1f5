/*
 * A config row, loaded as the ItemExchangeMoneys array, that pairs an item id with the money it
 * exchanges for and two display colour codes. All members are plain get/set properties with no
 * validation.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("ItemExchangeMoneys", typeof(ItemExchangeMoney[]))]
    public class ItemExchangeMoney
    {
        int id;
        /// <summary>
        /// 物品Id
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        int money;
        /// <summary>
        /// 兑换金额
        /// </summary>
        public int Money
        {
            get { return money; }
            set { money = value; }
        }
        int color;
        /// <summary>
        /// 文字颜色
        /// </summary>
        public int Color
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// Stored as given. Nothing here limits it to the five codes listed on the property, so
        /// other values pass through unchanged to whatever draws the button.
        /// </summary>
        int backgroundColor;
        /// <summary>
        /// 兑换按扭
        /// 0 为橙色
        /// 1 为黄色
        /// 2 为蓝色
        /// 3 为绿色
        /// 4 为灰色
        /// </summary>
        public int BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        
    }
}
