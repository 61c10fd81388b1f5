/*
 * Ends the current combat through GMCore, passing along the received integer result.
 */
namespace SolriVio.Client.Command {
    public class GMCombatResult {
        public static void Execute (int result) {
            GMCore.Instance.TerminateCombat (result);
        }
    }
}
