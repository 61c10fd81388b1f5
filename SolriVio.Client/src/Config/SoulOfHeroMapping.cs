/*
 * Config row linking an item id to a monster id, read as a SoulOfHeroMapping array.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass("SoulOfHeroMapping", typeof(SoulOfHeroMapping[]))]
	public class SoulOfHeroMapping
	{
		public int ItemId
		{
			get { return itemId; }
			set { itemId = value; }
		}
		
		public int MonsterId
		{
			get { return monsterId; }
			set { monsterId = value; }
		}
		private int itemId;
		private int monsterId;
	}
}
