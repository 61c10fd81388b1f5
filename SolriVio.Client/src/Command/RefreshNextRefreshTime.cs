/*
 * Passes a duration and a shop type, cast from int to ShopType, to the current character, and does
 * nothing when no character is loaded.
 */
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Command
{
    /**
     * 收到消息通知下一次补货时间。
     */
    public class RefreshNextRefreshTime
    {
        public RefreshNextRefreshTime()
        {
        }

        public static void Execute(int duration, int shopType)
        {
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null) {
				return;
			}
			character.RefreshNextRefreshTime(duration, (ShopType)shopType);
        }
    }
}
