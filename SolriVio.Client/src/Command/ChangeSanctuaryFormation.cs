/*
 * Command that hands a sanctuary formation index and its hero formation map, unchanged, to the
 * current character.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class ChangeSanctuaryFormation
    {
        public static void Execute(int index, Dictionary<string, int> heroFormation)
        {
            GameWorld.Instance.CurrentCharacter.ChangeSanctuaryFormation(index, heroFormation);

        }
    }
}
