/*
 * Broadcasts an elite-mission combat verification flag to OnExecute subscribers, such as
 * EliteMissionCore's handler.
 */
namespace SolriVio.Client.Command {
    public class EliteMissionCombatVerifyResult {
        public static event System.Action<bool> OnExecute;

        public static void Execute (bool virifyResult) {
            if (OnExecute != null) {
                OnExecute.Invoke (virifyResult);
            }
        }
    }
}
