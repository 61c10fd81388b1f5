/*
 * Encodes a total and an item id as two integers, total first, in the host's byte order, and reads
 * them back in that order into { total, itemid }.
 */
using System;
namespace SolriVio.Message
{
    public static class ReturnHarvestDemonSoul
    {
        public static byte[] Build(int total, int itemid)
        {

            int dataLength = Message.MessageCore.kInt32Size + Message.MessageCore.kInt32Size;

            byte[] data = new byte[dataLength];
            int position = 0;
            // The running position places itemid directly after total. Unpack's first read uses
            // offset 0 and then follows the same advance.
            Buffer.BlockCopy(new int[1] { total }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            Buffer.BlockCopy(new int[1] { itemid }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;

            return Message.MessageCore.Instance.BuildWithCode(typeof(ReturnHarvestDemonSoul), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int total = BitConverter.ToInt32(data, 0); position += MessageCore.kInt32Size;
            int itemid = BitConverter.ToInt32(data, position); position += MessageCore.kInt32Size;

            return new object[]{total, itemid};
        }
    }
}
