/*
 * Forwards the amount to the current character's BuyDemonSoulTimes.
 */
namespace SolriVio.Client.Command
{
    public class BuyDemonSoulTimes
    {
        public static void Execute(int amount)
        {
            GameWorld.Instance.CurrentCharacter.BuyDemonSoulTimes(amount);
        }
    }
}
