
/*
 * Command that reports a successful PVP guard formation change to the current character.
 */
namespace SolriVio.Client.Command
{
    public class ChangePVPGuardFormationSucceeded
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ChangePVPGuardFormationSucceeded();
        }
    }
}
