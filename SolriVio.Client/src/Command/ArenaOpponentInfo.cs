/*
 * Forwards one arena opponent's details to the current character under the given character index,
 * casting the role from int to RoleType.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary> A character appear. </summary>
    public class ArenaOpponentInfo
    {
        public static void Execute (int characterIndex, string UID, int role, string name, int level, int force, int ranking, uint surface)
        {
            GameWorld.Instance.CurrentCharacter.RefreshArenaOpponent (characterIndex, UID, (RoleType)role, name, level, force, ranking, surface);
        }
    }
}
