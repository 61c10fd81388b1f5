/*
 * Hands a received records dictionary to the current character, which refreshes its elite-mission
 * challenge records from it.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command {
    public class EliteMissionChallengeRecords {
        public static void Execute (System.Collections.Generic.Dictionary<int, int> records) {
            GameWorld.Instance.CurrentCharacter.RefreshEliteMissionChallengeRecords (records);
        }
    }
}
