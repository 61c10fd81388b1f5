/*
 * Command that signals the end of PVP guard formation info to the current character.
 */
namespace SolriVio.Client.Command
{
    public class FormationForPVPGuardEnd
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.FormationForPVPGuardEnd();
        }
    }
}
