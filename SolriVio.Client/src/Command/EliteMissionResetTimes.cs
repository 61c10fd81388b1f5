/*
 * Passes an int-to-int dictionary of reset times to the current character's refresh method, with
 * no null check on the character.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Command {
    public class EliteMissionResetTimes {

		public EliteMissionResetTimes()
		{
		}

        public static void Execute(Dictionary<int, int> resetTimes) {
			GameWorld.Instance.CurrentCharacter.RefreshEliteMissionResetTimes(resetTimes);
        }

    }
}
