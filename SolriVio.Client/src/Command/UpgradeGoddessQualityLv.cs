/*
 * Forwards a goddess UID to the current character's UpgradeGoddessQualityLv, assuming a character
 * is loaded.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class UpgradeGoddessQualityLv
	{
		public UpgradeGoddessQualityLv()
		{
		}

		public static void Execute(string goddessUID)
		{
			GameWorld.Instance.CurrentCharacter.UpgradeGoddessQualityLv(goddessUID);
		}
	}
}
