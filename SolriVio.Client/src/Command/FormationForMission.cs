/*
 * Command that sends a hero formation map to the current character's RefreshFormationForMission.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class FormationForMission
    {
        public static void Execute(Dictionary<string, int> heroFormation)
        {
            GameWorld.Instance.CurrentCharacter.RefreshFormationForMission(heroFormation);

        }
    }
}
