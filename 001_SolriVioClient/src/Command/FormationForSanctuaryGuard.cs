using System.Collections.Generic;
using SolriVio.Client.GameModule.Equipment;
using SolriVio.Client.GameModule.PVP;

namespace SolriVio.Client.Command
{
    public class FormationForSanctuaryGuard
    {
        /// <summary>
        /// The index selects which sanctuary guard formation is refreshed from server data.
        /// </summary>
        public static void Execute(int index, Dictionary<string, int> heroFormation)
        {
            GameWorld.Instance.CurrentCharacter.RefreshFormationForSanctuaryGuard(index, heroFormation);
        }
    }
}
