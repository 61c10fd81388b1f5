/*
 * Config entry holding a single integer SavePeriod, which MailCore.Init reads through
 * ConfigManager.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass]
	public class Mail
	{
		private int savePeriod;

		public int SavePeriod
		{
			get
			{
				return savePeriod;
			}
			set
			{
				savePeriod = value;
			}
		}

		public Mail()
		{
		}
	}
}
