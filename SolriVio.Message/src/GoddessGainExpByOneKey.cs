/*
 * Encodes a variable-length array of multiple times between a length prefix and a trailing
 * experience value: the count, each element, then gainedExp, all as integers. Unpack reads the
 * count, checks it against the bytes left, fills an array of that size, and then reads the final
 * value.
 */
using System;

namespace SolriVio.Message
{
    public static class GoddessGainExpByOneKey
    {
        public static byte[] Build(int[] allMultipleTimes, int gainedExp)
        {
            // For three multiples this is 4 + 12 + 4 = 20 bytes; an empty array still gives 8.
            int dataLength = 4 + allMultipleTimes.Length * 4 + 4;

            byte[] data = new byte[dataLength];
            int position = 0;

            Buffer.BlockCopy(new int[1] { allMultipleTimes.Length }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            Buffer.BlockCopy(allMultipleTimes, 0, data, position, (Message.MessageCore.kInt32Size * allMultipleTimes.Length)); position += (Message.MessageCore.kInt32Size * allMultipleTimes.Length);
            Buffer.BlockCopy(new int[1] { gainedExp }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;

            return Message.MessageCore.Instance.BuildWithCode(typeof(GoddessGainExpByOneKey), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;

            int multipleCount = BitConverter.ToInt32(data, position); position += MessageCore.kInt32Size;
            // Rejects a negative count or one that needs more integers than remain. With a 16-byte
            // payload, 12 bytes follow the prefix, so counts up to 3 pass and 4 throws.
            if (multipleCount < 0 || multipleCount > (data.Length - position) / MessageCore.kInt32Size)
            {
                throw new ArgumentException(string.Format("Invalid multiple count {0} when unpack GoddessGainExpByOneKey.", multipleCount));
            }
            int[] allMultipleTimes = new int[multipleCount];
            int start = position;
            int i = 0;
            while (position < start + MessageCore.kInt32Size * multipleCount)
            {
                int item = BitConverter.ToInt32(data, position); position += MessageCore.kInt32Size;
                allMultipleTimes[i++] = item;
            }
            int gainedExp = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;

            return new object[] { allMultipleTimes, gainedExp };
        }
    }
}
