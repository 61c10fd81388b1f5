/*
 * Forwards one challenge opponent to the current character at the given index, casting the role to
 * RoleType. Unlike the arena version, it carries no ranking.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// A opponent character appear.
    /// </summary>
    public class ChallengeOpponentInfo
    {
        public static void Execute (int characterIndex, string UID, int role, string name, int level, int force, uint surface)
        {
            GameWorld.Instance.CurrentCharacter.RefreshChallengeOpponent (characterIndex, UID, (RoleType)role, name, level, force, surface);
        }
    }
}
