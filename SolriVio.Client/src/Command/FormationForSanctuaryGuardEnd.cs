/*
 * Command that signals the end of sanctuary guard formation info to the current character.
 */
namespace SolriVio.Client.Command
{
    public class FormationForSanctuaryGuardEnd
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.FormationForSanctuaryGuardEnd();
        }
    }
}
