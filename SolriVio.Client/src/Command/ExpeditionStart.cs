/*
 * Raises the static OnExecute event if anyone subscribed. With no subscribers the command does
 * nothing.
 */
namespace SolriVio.Client.Command
{
	public class ExpeditionStart
	{
		public static event System.Action OnExecute;

		public static void Execute ()
		{
			if (OnExecute != null)
				OnExecute ();
		}
	}
}
