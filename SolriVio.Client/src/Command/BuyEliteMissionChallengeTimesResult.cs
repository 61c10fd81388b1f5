/*
 * Forwards the stage and success flag of a challenge-times purchase to the current character,
 * without checking that character for null.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command {
    public class BuyEliteMissionChallengeTimesResult {

		public BuyEliteMissionChallengeTimesResult()
		{
		}

        public static void Execute(int stage, bool result) {
			GameWorld.Instance.CurrentCharacter.BuyEliteMissionChallengeTimesResult(stage, result);
        }

    }
}
