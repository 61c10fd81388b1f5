/*
 * Handles an elite-mission clean-up result in two steps. First the current character applies the
 * stage, the repeat count and both reward dictionaries. Then any OnExecute subscribers receive the
 * same four arguments, so they run after the character has already been updated.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command {
    public class CleanUpEliteMissionResult {
        public delegate void CleanUpEliteMissionResultHandler(int stage, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards);
        public static event CleanUpEliteMissionResultHandler OnExecute;
        public static void Execute (int stage, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards) {
            GameWorld.Instance.CurrentCharacter.DoCleanUpEliteMissionBonus (stage, times, propRewards, itemRewards);
            if(OnExecute != null) {
                OnExecute(stage, times, propRewards, itemRewards);
            }
        }
    }
}
