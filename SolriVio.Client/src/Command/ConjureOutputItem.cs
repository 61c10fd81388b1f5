/*
 * Passes the item id and amount unchanged to the current character's ObtainConjureOutputItem.
 */
namespace SolriVio.Client.Command
{
    // 获取召唤出的道具
    public class ConjureOutputItem
    {
        public ConjureOutputItem()
        {
        }

        public static void Execute(int itemID, int amount)
        {
            GameWorld.Instance.CurrentCharacter.ObtainConjureOutputItem(itemID, amount);
        }
    }
}
