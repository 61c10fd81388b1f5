/*
 * Updates a single item as two 4-byte ints, item id then count, written in one 8-byte copy in
 * native byte order. Unpack reads the id at offset 0 and the count at offset 4.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	//单条物品信息更新
	public static class UpdateItem
	{
        public static byte[] Build(int itemId, int num)
        {
            int length = 8;
            byte[] data = new byte[length];
            int index = 0;

            Buffer.BlockCopy(new int[] { itemId, num }, 0, data, index, 8);

            return MessageCore.Instance.BuildWithCode(typeof(UpdateItem), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            int itemId = BitConverter.ToInt32(data, index);
            index += 4;
            int num = BitConverter.ToInt32(data, index);

            return new object[] { itemId, num };
        }
	}
}
