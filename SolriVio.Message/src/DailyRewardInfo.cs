/*
 * Serializes a minute value and a duration as two consecutive integers, minute first, and reads
 * them back in that order as boxed ints in { minute, duration }.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class DailyRewardInfo
    {
        public static byte[] Build(int minute, int duration)
        {
            int dataLength = MessageCore.kInt32Size + MessageCore.kInt32Size;

            byte[] data = new byte[dataLength];
            int position = 0;
            // For example, minute 90 and duration 30 put 90 in the first integer slot and 30 in
            // the second, and Unpack returns { 90, 30 }.
            Buffer.BlockCopy(new int[1] { minute }, 0, data, position, MessageCore.kInt32Size); position += MessageCore.kInt32Size;
            Buffer.BlockCopy(new int[1] { duration }, 0, data, position, MessageCore.kInt32Size); position += MessageCore.kInt32Size;

            return Message.MessageCore.Instance.BuildWithCode(typeof(DailyRewardInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int minute = BitConverter.ToInt32(data, position); position += MessageCore.kInt32Size;
            int duration = BitConverter.ToInt32(data, position); position += MessageCore.kInt32Size;

            return new object[]{ minute, duration };
        }
    }
}
