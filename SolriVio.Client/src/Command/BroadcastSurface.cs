/*
 * Looks up a SimpleCharacter by UID and updates its surface. An unknown UID is ignored.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class BroadcastSurface
    {
        public static void Execute (string UID, uint surface)
        {
            var character = UIDUTIL.Instance.GetObjectByUID<SimpleCharacter>(UID);
            if (character != null) {
                character.UpdateSurface (surface);
            }
        }
    }
}
