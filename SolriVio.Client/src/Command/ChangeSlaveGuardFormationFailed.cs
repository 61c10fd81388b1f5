/*
 * Command that tells the current character the guard formation change for the given slaveUID
 * failed.
 */
namespace SolriVio.Client.Command
{
    public class ChangeSlaveGuardFormationFailed
    {
        public static void Execute(string slaveUID)
        {
            GameWorld.Instance.CurrentCharacter.ChangeSlaveGuardFormationFailed(slaveUID);
        }
    }
}
