/*
 * Broadcasts an expedition combat verification flag to OnExecute subscribers; with none, Execute
 * does nothing.
 */
namespace SolriVio.Client.Command {
    public class ExpeditionCombatVerifyResult {
        public static event System.Action<bool> OnExecute;

        public static void Execute (bool virifyResult) {
            if (OnExecute != null) {
                OnExecute.Invoke (virifyResult);
            }
        }
    }
}
