/*
 * Command that hands a sanctuary guard formation index and its hero formation map, unchanged, to
 * the current character.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class ChangeSanctuaryGuardFormation
    {
        public static void Execute(int index, Dictionary<string, int> heroFormation)
        {
            GameWorld.Instance.CurrentCharacter.ChangeSanctuaryGuardFormation(index, heroFormation);
        }
    }
}
