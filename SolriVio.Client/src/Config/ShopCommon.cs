/*
 * Single config object holding two shop-wide settings: a shop item amount and a shop refresh
 * interval.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass]
	public class ShopCommon
	{
		public int ShopItemAmount
		{
			get { return shopItemAmount; }
			set { shopItemAmount = value; }
		}
		
		public int ShopRefreshInterval
		{
			get { return shopRefreshInterval; }
			set { shopRefreshInterval = value; }
		}
		
		private int shopItemAmount;
		private int shopRefreshInterval;
	}
}
