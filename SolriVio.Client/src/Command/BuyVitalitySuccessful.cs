/*
 * Passes a successful vitality purchase straight to GameWorld's current character, with no checks
 * of its own.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class BuyVitalitySuccessful
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.BuyVitalitySuccessful();
        }
    }
}
