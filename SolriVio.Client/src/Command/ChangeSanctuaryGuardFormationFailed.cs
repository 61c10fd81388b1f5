

/*
 * Command that reports a failed sanctuary guard formation change to the current character.
 */
namespace SolriVio.Client.Command
{
    public class ChangeSanctuaryGuardFormationFailed
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ChangeSanctuaryGuardFormationFailed();
        }
    }
}
