/*
 * Relays a sender UID and a rage value to every subscriber of a static event, and does nothing
 * when no handler is attached.
 */
namespace SolriVio.Client.Command
{
	public class ActorRageChanged
	{
		public static event ActorRageChangedHandler OnExecute;
		public delegate void ActorRageChangedHandler(string sourceUID, int rageValue);


		public static void Execute(string sourceUID, int rageValue)
		{
            if (OnExecute != null)
            {
                OnExecute(sourceUID, rageValue);
            }
		}
	}
}
