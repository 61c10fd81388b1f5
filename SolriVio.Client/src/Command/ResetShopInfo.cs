/*
 * Resets shop information on the current character; the null check means a reset that arrives
 * before any character is loaded is silently dropped.
 */
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.Client.Command;

namespace SolriVio.Client.Command
{
    public class ResetShopInfo
    {
        public ResetShopInfo()
        {
        }

        public static void Execute()
        {
		    Character character = GameWorld.Instance.CurrentCharacter;
		    if (character == null) {
			    return;
		    }
		    character.ResetShopInfo();
        }
    }
}
