
/*
 * Command that passes a sanctuary challenge-time purchase on to the current character.
 */
namespace SolriVio.Client.Command
{
    public class BuySanctuaryChallengeTime
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.BuySanctuaryChallengeTime();
        }
    }
}
