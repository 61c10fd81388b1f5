/*
 * Command that sends a sanctuary guard formation, given by index and hero map, to the current
 * character.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class FormationForSanctuaryGuard
    {
        public static void Execute(int index, Dictionary<string, int> heroFormation)
        {
            GameWorld.Instance.CurrentCharacter.RefreshFormationForSanctuaryGuard(index, heroFormation);
        }
    }
}
