
/*
 * Command that passes the rounds array and the current round on to the current character.
 */
namespace SolriVio.Client.Command
{
    public class SanctuaryRoundInfo
    {
        public static void Execute(int[] rounds, int currentRound)
        {
            GameWorld.Instance.CurrentCharacter.RefreshSanctuaryRound(rounds, currentRound);
        }
    }
}
