/*
 * Command that sends a hero formation map to the current character's RefreshFormationForPVPGuard.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class FormationForPVPGuard
    {
        public static void Execute(Dictionary<string, int> heroFormation)
        {
            GameWorld.Instance.CurrentCharacter.RefreshFormationForPVPGuard(heroFormation);
        }
    }
}
