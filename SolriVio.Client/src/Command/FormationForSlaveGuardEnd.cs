/*
 * Command that signals the end of slave guard formation info to the current character.
 */
namespace SolriVio.Client.Command
{
    public class FormationForSlaveGuardEnd
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.FormationForSlaveGuardEnd();
        }
    }
}
