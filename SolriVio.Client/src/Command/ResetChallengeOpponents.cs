namespace SolriVio.Client.Command
{
    /// <summary>
    /// Reset the challenge opponents, it contains but not include the opponent UID.
    /// </summary>
    public class ResetChallengeOpponents
    {
        public static void Execute ()
        {
            // Clears the challenge opponents; their UIDs come in separate commands.
            GameWorld.Instance.CurrentCharacter.ResetChallengeOpponents ();
        }
    }
}
