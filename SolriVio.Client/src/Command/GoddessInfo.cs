/*
 * Passes a goddess UID and a dictionary of field names to values to the current character for
 * refreshing.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    public class GoddessInfo {
        public static void Execute(string goddessUID, Dictionary<string, object> fields) {
            GameWorld.Instance.CurrentCharacter.RefreshGoddessInfo(goddessUID, fields);
        }
    }
}
