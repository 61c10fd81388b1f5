
/*
 * Command that tells the current character the guard formation change for the given slaveUID
 * succeeded.
 */
namespace SolriVio.Client.Command
{
    public class ChangeSlaveGuardFormationSucceed
    {
        public static void Execute(string slaveUID)
        {
            GameWorld.Instance.CurrentCharacter.ChangeSlaveGuardFormationSucceed(slaveUID);
        }
    }
}
