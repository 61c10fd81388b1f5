/*
 * Command that passes the Titan opponent's PVP guard formation map unchanged to the current
 * character.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class TitanOpponentFormationForPVPGuard
    {
        public static void Execute(Dictionary<string, int> formationInfo)
        {
            GameWorld.Instance.CurrentCharacter.RefreshTitanOpponentFormationForPVPGuard(formationInfo);
        }
    }
}
