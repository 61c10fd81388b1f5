
/*
 * Command that asks the current character to open the sanctuary system.
 */
namespace SolriVio.Client.Command
{
    public class OpenSanctuarySystem
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.OpenSanctuarySystem();
        }
    }
}
