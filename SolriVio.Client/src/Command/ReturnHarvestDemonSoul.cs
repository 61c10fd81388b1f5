/*
 * Forwards the total and the item id to the current character's HarvestDemonSoul.
 */
namespace SolriVio.Client.Command
{
    public class ReturnHarvestDemonSoul
    {
        public static void Execute(int total, int itemId)
        {
            GameWorld.Instance.CurrentCharacter.HarvestDemonSoul(total, itemId);
        }
    }
}
