
/*
 * Command that asks the current character to reset its sanctuary opponents.
 */
namespace SolriVio.Client.Command
{
    public class ResetSanctuaryOpponents
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ResetSanctuaryOpponents();
        }
    }
}
