namespace SolriVio.Client.Command
{
    /// <summary>
    /// Server notice that the trial site's challenge opponents should be refreshed.
    /// </summary>
    public class ShouldRefreshChallengeOpponents
    {
        /// <summary>
        /// Sets no flag: it only raises the character's OnShouldRefreshChallengeOpponents.
        /// </summary>
        public static void Execute ()
        {
            GameWorld.Instance.CurrentCharacter.ShouldRefreshChallengeOpponents ();
        }
    }
}
