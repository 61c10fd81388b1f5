
/*
 * Command that reports a successful sanctuary guard formation change to the current character.
 */
namespace SolriVio.Client.Command
{
    public class ChangeSanctuaryGuardFormationSucceed
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ChangeSanctuaryGuardFormationSucceed();
        }
    }
}
