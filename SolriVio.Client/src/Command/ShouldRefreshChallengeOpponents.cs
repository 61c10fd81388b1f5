namespace SolriVio.Client.Command
{
    /// <summary>
    /// Flag the next FlashChallengeOpponents operation should reset the challenge opponents.
    /// </summary>
    public class ShouldRefreshChallengeOpponents
    {
        /// <summary>
        /// Only sets a flag; the reset takes effect on the next FlashChallengeOpponents.
        /// </summary>
        public static void Execute ()
        {
            GameWorld.Instance.CurrentCharacter.ShouldRefreshChallengeOpponents ();
        }
    }
}
