
/*
 * Command that asks the current character to eliminate its sanctuary cooling.
 */
namespace SolriVio.Client.Command
{
    public class EliminateSanctuaryCooling
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.EliminateSanctuaryCooling();
        }
    }
}
