/*
 * Command that sends the guard formation for one slaveUID, given as a hero map, to the current
 * character.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class FormationForSlaveGuard
    {
        public static void Execute(string slaveUID, Dictionary<string, int> heroFormation)
        {
            GameWorld.Instance.CurrentCharacter.RefreshFormationForSlaveGuard(slaveUID, heroFormation);
        }
    }
}
