/*
 * Builds a Mail from the received fields and hands it to the current character's ReceiveMail.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Command
{
	public class MailInfo
	{
		public MailInfo()
		{
		}

		public static void Execute(string mailUID, string title, string content, long time,
			Dictionary<SolriVio.Base.RewardType, int> propRewards, Dictionary<int, int> itemRewards, MailStatus status)
		{
			// Time counts seconds from the Unix epoch, so 90 becomes ninety seconds past it; the
			// resulting DateTime has DateTimeKind.Unspecified.
			DateTime sendTime = new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(time);
			Mail mail = new Mail(mailUID, title, content, sendTime, propRewards, itemRewards, status);
			GameWorld.Instance.CurrentCharacter.ReceiveMail(mail);
		}
	}
}
