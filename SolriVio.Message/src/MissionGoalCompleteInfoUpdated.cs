/*
 * Encodes a mission id followed by a completeInfo integer, sizing the buffer field by field and
 * writing both at a running position. Unpack reads them back in the same order.
 */
using System;
namespace SolriVio.Message
{
    public static class MissionGoalCompleteInfoUpdated
    {
        public static byte[] Build(int mission, int completeInfo)
        {
            int dataLength = 0;
            dataLength += Message.MessageCore.kInt32Size;
            dataLength += Message.MessageCore.kInt32Size;

            byte[] data = new byte[dataLength];
            int position = 0;

            // For example, mission 12 with completeInfo 3 puts 12 in the first integer slot and 3
            // in the second, and Unpack returns { 12, 3 }.
            Buffer.BlockCopy(new int[1] { mission }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            Buffer.BlockCopy(new int[1] { completeInfo }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;

            return Message.MessageCore.Instance.BuildWithCode(typeof(MissionGoalCompleteInfoUpdated), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;

            int mission = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;
            int completeInfo = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;

            return new object[] {mission,completeInfo};
        }
    }
}
