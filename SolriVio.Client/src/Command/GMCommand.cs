/*
 * Forwards the result text to GMCore.Instance.Recieve, which passes non-empty text to its
 * listeners.
 */
using SolriVio.RoundCombat;
using SolriVio.Client;

namespace SolriVio.Client.Command
{
    public class GMCommand
    {
        public static void Execute(string result)
        {
            GMCore.Instance.Recieve(result);
        }
    }
}
