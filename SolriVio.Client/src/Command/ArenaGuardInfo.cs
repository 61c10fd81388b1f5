namespace SolriVio.Client.Command
{
    /// <summary>
    /// Arena guard info, never need uid.
    /// </summary>
    public class ArenaGuardInfo
    {
        /// <summary>
        /// Sent without a UID, so the guard is identified by monsterID only.
        /// </summary>
        public static void Execute (int monsterID, int level, int force)
        {
            GameWorld.Instance.CurrentCharacter.RefreshArenaGuard (monsterID, level, force);
        }
    }
}
