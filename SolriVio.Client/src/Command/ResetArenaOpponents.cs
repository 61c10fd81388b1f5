namespace SolriVio.Client.Command
{
    /// <summary>
    /// Reset the arena opponents.
    /// </summary>
    public class ResetArenaOpponents
    {
        public static void Execute ()
        {
            // Assumes a current character exists; otherwise this throws.
            GameWorld.Instance.CurrentCharacter.ResetArenaOpponents ();
        }
    }
}
