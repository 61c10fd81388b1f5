/*
 * Passes a strength-of-faith value straight to the current character's
 * DoExchangeStrengOfFaithSucceed; nothing else happens here.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class ExchangeStrengOfFaithSucceed
    {
        public static void Execute(int strengthOfFaith)
        {
            GameWorld.Instance.CurrentCharacter.DoExchangeStrengOfFaithSucceed(strengthOfFaith);
        }
    }
}
