/*
 * Handles a mission goal completion notice by fetching the current character and returning when it
 * is null.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class MissionGoalCompleteInfoUpdated
    {
        public static void Execute (int mission, int completeInfo)
        {            
           Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;
        }
    }
}
