
/*
 * Command that reports a failed PVP guard formation change to the current character.
 */
namespace SolriVio.Client.Command
{
    public class ChangePVPGuardFormationFailed
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ChangePVPGuardFormationFailed();
        }
    }
}
