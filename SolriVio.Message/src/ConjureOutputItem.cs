/*
 * Encodes an item id and an amount as an 8-byte payload of two native-order ints. Unpack reads the
 * id at offset 0 and the amount at offset 4.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	//招贤产出物品
	public static class ConjureOutputItem
	{
		public static byte[] Build(int itemID, int amount)
		{
			int length = 8;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new int[]{itemID, amount}, 0, bytes, index, 8);
			
			return MessageCore.Instance.BuildWithCode(typeof(ConjureOutputItem), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int itemID = BitConverter.ToInt32(data, index);
			index += 4;
			int amount = BitConverter.ToInt32(data, index);
			
			return new object[] { itemID, amount };
		}
	}
}
