/*
 * Shop entry config row read as a Shop array. It holds a shop id, an item type and amount, a value
 * type, a money type, a Value and a shop type. Value is backed by the field shopValue, the one
 * property whose field name differs from its own.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass("Shops", typeof(Shop[]))]
	public class Shop
	{
		public int ShopId
		{
			get { return shopId; }
			set { shopId = value; }
		}
		
		public int ItemType
		{
			get { return itemType; }
			set { itemType = value; }
		}
		
		public int ValueType
		{
			get { return valueType; }
			set { valueType = value; }
		}
		
		public int ItemAmount
		{
			get { return itemAmount; }
			set { itemAmount = value; }
		}
		
		public int MoneyType
		{
			get { return moneyType; }
			set { moneyType = value; }
		}
		
		public int Value
		{
			get { return shopValue; }
			set { shopValue = value; }
		}
		
		public int ShopType
		{
			get { return shopType; }
			set { shopType = value; }
		}
		
		private int shopId;
		private int itemType;
		private int valueType;
		private int itemAmount;
		private int moneyType;
		private int shopValue;
		private int shopType;
	}
}
