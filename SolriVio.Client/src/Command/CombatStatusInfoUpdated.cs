/*
 * Raises the static OnExecute event with the source UID, the status name and the duration. With no
 * subscribers nothing happens, and static handlers stay registered until removed.
 */
namespace SolriVio.Client.Command
{
    public class CombatStatusInfoUpdated
    {
        public delegate void CombatStatusInfoUpdatedHandler(string sourceUID, string statusName, int duration);
        public static event CombatStatusInfoUpdatedHandler OnExecute;

        public static void Execute(string sourceUID, string statusName, int duration)
        {
            if (OnExecute != null)
            {
                OnExecute(sourceUID, statusName, duration);
            }
        }
    }
}
