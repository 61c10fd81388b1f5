/*
 * Command that passes one PVP opponent formation, given by index and field map, to the current
 * character.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class PVPOpponentFormationInfo
    {
        public static void Execute(int index, Dictionary<string, int> fields)
        {
            GameWorld.Instance.CurrentCharacter.RefreshPVPOpponentFormation(index, fields);
        }
    }
}
