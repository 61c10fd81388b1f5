/*
 * Passes the exchange count and exchange type to the current character's RefreshExchangeInfo, and
 * does nothing when no current character is set.
 */
namespace SolriVio.Client.Command
{
    public class ExchangeInfoUpdated
    {
        public static void Execute(int exchangeTimes, Base.ExchangeType exchangeType)
        {
            Character theChar = GameWorld.Instance.CurrentCharacter;
            if(theChar == null)
            {
                return;
            }

            theChar.RefreshExchangeInfo(exchangeTimes, exchangeType);
        }
    }
}
