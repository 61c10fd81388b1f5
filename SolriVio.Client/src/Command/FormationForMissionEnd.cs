
/*
 * Command that signals the end of mission formation info to the current character.
 */
namespace SolriVio.Client.Command
{
    public class FormationForMissionEnd
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.FormationForMissionEnd();
        }
    }
}
