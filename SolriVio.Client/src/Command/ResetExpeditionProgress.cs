/*
 * Tells the current character to reset its expedition progress through ResetExpeditionProgress.
 */
using SolriVio.Base;
using SolriVio.Base.Config;

namespace SolriVio.Client.Command
{
    public class ResetExpeditionProgress
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ResetExpeditionProgress();
        }
    }
}
