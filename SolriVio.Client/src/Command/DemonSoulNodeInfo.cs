/*
 * Casts the int demon soul type to DemonSoulType and refreshes that amount at a node index on the
 * current character.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class DemonSoulNodeInfo
    {
        public static void Execute (int demonSoulType, int amount, int nodeIndex)
        {
            GameWorld.Instance.CurrentCharacter.RefreshDemonSoulNode ((DemonSoulType)demonSoulType, amount, nodeIndex);
        }
    }
}
