/*
 * Asks the current character to recover its VIP data; takes no arguments.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class RecoverVipData
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.RecoverVipData();
        }
    }
}
