/*
 * Packs a soul type, an amount and a node index into a compact payload of one byte, one integer
 * and one byte, in that order, and reads them back in the same order.
 */
using System;
namespace SolriVio.Message
{
    public static class DemonSoulNodeInfo
    {
        public static byte[] Build(int demonSoulType, int amount, int nodeIndex)
        {
            int dataLength = MessageCore.kByteSize + MessageCore.kInt32Size + MessageCore.kByteSize;

            byte[] data = new byte[dataLength];
            int position = 0;
            // The cast keeps only the low 8 bits, so type and index must lie between 0 and 255 to
            // survive; 300 would come back as 44.
            Buffer.BlockCopy(new byte[1] { (byte)demonSoulType }, 0, data, position, MessageCore.kByteSize); position += MessageCore.kByteSize;
            Buffer.BlockCopy(new int[1] { amount }, 0, data, position, MessageCore.kInt32Size); position += MessageCore.kInt32Size;
            Buffer.BlockCopy(new byte[1] { (byte)nodeIndex }, 0, data, position, MessageCore.kByteSize);

            return Message.MessageCore.Instance.BuildWithCode(typeof(DemonSoulNodeInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            // Reading a byte straight into an int yields 0 to 255, never a negative value.
            int demonSoulType = data[position]; position += MessageCore.kByteSize;
            int amount = BitConverter.ToInt32(data, position); position += MessageCore.kInt32Size;
            int nodeIndex = data[position]; position += MessageCore.kByteSize;

            return new object[]{ demonSoulType, amount, nodeIndex };
        }
    }
}
