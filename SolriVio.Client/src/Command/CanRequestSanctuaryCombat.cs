/*
 * Command that forwards the can-request-sanctuary-combat check to the current character.
 */
namespace SolriVio.Client.Command
{
    public class CanRequestSanctuaryCombat
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.CanRequestSanctuaryCombat();
        }
    }
}
