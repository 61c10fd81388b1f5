/*
 * Calls the current character's ResetEliteMissionChallengeRecords; unlike the shop commands, it
 * does not check the character for null.
 */
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Command
{
	public class ResetEliteMissionChallengeRecords
	{
		public ResetEliteMissionChallengeRecords()
		{
		}

		public static void Execute()
		{
			GameWorld.Instance.CurrentCharacter.ResetEliteMissionChallengeRecords();
		}
	}
}
