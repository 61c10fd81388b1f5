/*
 * Encodes a step number as one byte, followed by an item reward map written by MessageCore's item
 * reward helpers. Unpack reads the byte, then the rewards from the position after it.
 */
using System;
using System.Collections.Generic;
namespace SolriVio.Message
{
    public static class MissionEventRewardsInfo
    {
        public static byte[] Build(int step, Dictionary<int, int> eventItemRewards)
        {
            int dataLength = Message.MessageCore.kByteSize;
            dataLength += Message.MessageCore.GetItemRewardsBuildLength(eventItemRewards);

            byte[] data = new byte[dataLength];
            int position = 0;

            // The byte cast keeps only the low 8 bits, so steps outside 0 to 255 come back
            // changed; 256 arrives as 0.
            Buffer.BlockCopy(new byte[1] { (byte)step }, 0, data, position, Message.MessageCore.kByteSize); position += Message.MessageCore.kByteSize;
            position = Message.MessageCore.BuildItemRewards(eventItemRewards, data, position);

            return Message.MessageCore.Instance.BuildWithCode(typeof(MissionEventRewardsInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int step = data[position]; position += Message.MessageCore.kByteSize;
            Dictionary<int, int> itemRewards = Message.MessageCore.UnpackItemRewards(data, ref position);
            return new object[]{ step, itemRewards };
        }
    }

}
