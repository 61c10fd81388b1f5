
/*
 * Command that triggers DoSanctuaryRankReward on the current character when the rank reward reply
 * arrives.
 */
namespace SolriVio.Client.Command
{
    public class RecieveSanctuaryRankRewardReturn
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.DoSanctuaryRankReward();
        }
    }
}
