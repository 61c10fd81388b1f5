/*
 * Relays an actor-action-end command to any OnExecute subscribers; with none, Execute does
 * nothing.
 */
namespace SolriVio.Client.Command {
    public class ActorActionEnd {
        public static event System.Action OnExecute;

        public static void Execute () {
            if (OnExecute != null) {
                OnExecute.Invoke ();
            }
        }
    }
}
