/*
 * Encodes a compose request as two 4-byte ints in native byte order, item id first and times
 * second. Unpack reads them at offsets 0 and 4, so the field order must match on both sides.
 */
using System;

namespace SolriVio.Message
{
	public static class ComposeItem
	{
        public static byte[] Build(int itemId, int times)
        {
            int length = 8;
            byte[] data = new byte[length];
            int index = 0;

            Buffer.BlockCopy(new int[] { itemId, times }, 0, data, index, 8);

            return MessageCore.Instance.BuildWithCode(typeof(ComposeItem), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            int itemId = BitConverter.ToInt32(data, index);
            index += 4;
            int times = BitConverter.ToInt32(data, index);

            return new object[] { itemId, times };
        }
	}
}
