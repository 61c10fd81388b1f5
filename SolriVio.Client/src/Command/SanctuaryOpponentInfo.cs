/*
 * Command that forwards one sanctuary opponent's fields to the current character. The role integer
 * is cast straight to RoleType, with no check that the value is defined.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class SanctuaryOpponentInfo
    {
        public static void Execute(int characterIndex, string UID, int role, string name, int level, int force, int ranking, uint surface)
        {
            GameWorld.Instance.CurrentCharacter.RefreshSanctuaryOpponent(characterIndex, UID, (RoleType)role, name, level, force, ranking, surface);
        }
    }
}
