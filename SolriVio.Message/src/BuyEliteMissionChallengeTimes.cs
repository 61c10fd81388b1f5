/*
 * Packs one stage number as a single integer payload and reads it back, returning it as the only
 * element of the result array.
 */
using System;
namespace SolriVio.Message
{
    public static class BuyEliteMissionChallengeTimes
    {
        public static byte[] Build(int stage)
        {
            int dataLength = Message.MessageCore.kInt32Size;

            byte[] data = new byte[dataLength];

            int position = 0;
            // BlockCopy and BitConverter both use the host's byte order, so Build and Unpack agree
            // byte for byte.
            Buffer.BlockCopy(new int[] { stage }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;

            return Message.MessageCore.Instance.BuildWithCode(typeof(BuyEliteMissionChallengeTimes), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int stage = BitConverter.ToInt32(data, position);
            return new object[] { stage };
        }
    }
}
