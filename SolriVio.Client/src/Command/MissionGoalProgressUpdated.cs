/*
 * Stores a mission's goal progress, a dictionary of goal name to count, on the current character.
 * The update is dropped when no character is current.
 */
using SolriVio.Base;
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class MissionGoalProgressUpdated
    {
        public static void Execute (int mission, Dictionary<string, int> goalProgress)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;
            character.SetMissionGoalProgress (mission, goalProgress);
        }
    }
}
