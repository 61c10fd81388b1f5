/*
 * Relays the gem count from a daily reward reply to OnExecute subscribers.
 */
namespace SolriVio.Client.Command
{
    public class TakeDailyRewardReturn
    {
        public static event System.Action<int> OnExecute;

        public static void Execute(int gem)
        {
            if (OnExecute != null)
                OnExecute(gem);
        }
    }
}
