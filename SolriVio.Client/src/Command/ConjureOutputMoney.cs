/*
 * Hands the received money amount to the current character's ObtainConjureOutputMoney.
 */
namespace SolriVio.Client.Command
{
    public class ConjureOutputMoney
    {
        public static void Execute(int amount)
        {
            GameWorld.Instance.CurrentCharacter.ObtainConjureOutputMoney(amount);
        }
    }
}
