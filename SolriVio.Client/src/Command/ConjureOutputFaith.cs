/*
 * Hands the received faith amount to the current character's ObtainConjureOutputFaith.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class ConjureOutputFaith
    {
        public static void Execute(int amount)
        {
            GameWorld.Instance.CurrentCharacter.ObtainConjureOutputFaith(amount);
        }
    }
}
