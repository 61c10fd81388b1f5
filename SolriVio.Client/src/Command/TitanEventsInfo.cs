/*
 * Hands the int-to-int events map unchanged to the current character's RefreshTitanEvents.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Command
{
    public class TitanEventsInfo
    {
        public static void Execute(Dictionary<int, int> events)
        {
            GameWorld.Instance.CurrentCharacter.RefreshTitanEvents(events);
        }
    }
}
