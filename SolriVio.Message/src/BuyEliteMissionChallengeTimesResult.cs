/*
 * Encodes a stage number followed by a result flag. Unpack reads the integer at offset 0 and the
 * flag right after it, and returns { stage, result }.
 */
using System;
namespace SolriVio.Message
{
    public static class BuyEliteMissionChallengeTimesResult
    {
        public static byte[] Build(int stage, bool result)
        {
            int dataLength = Message.MessageCore.kInt32Size + Message.MessageCore.kBoolSize;

            byte[] data = new byte[dataLength];

            int position = 0;
            Buffer.BlockCopy(new int[] { stage }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            // A bool is one byte in Buffer.BlockCopy, so the flag sits directly after the integer;
            // BitConverter.ToBoolean in Unpack treats any nonzero byte there as true.
            Buffer.BlockCopy(new bool[] { result }, 0, data, position, Message.MessageCore.kBoolSize);

            return Message.MessageCore.Instance.BuildWithCode(typeof(BuyEliteMissionChallengeTimesResult), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int stage = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;
            bool result = BitConverter.ToBoolean(data, position);
            return new object[] { stage, result };
        }
    }
}
