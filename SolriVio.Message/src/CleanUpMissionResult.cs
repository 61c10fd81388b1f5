/*
 * Encodes a mission id followed by two reward maps: property rewards keyed by RewardType, then
 * item rewards keyed by item id. MessageCore's reward helpers both size and write the maps. Unpack
 * reverses this with the matching helpers, which advance a shared ref position so each section
 * starts where the previous one ended.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class CleanUpMissionResult
    {
        /// <param name="propRewards">getted</param>
        /// <param name="itemRewards">getted</param>
        public static byte[] Build(int mission, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // The buffer is sized once here, so each length helper must match exactly what its
            // Build counterpart writes.
            int dataLength = 0;
            dataLength += Message.MessageCore.kInt32Size;
            dataLength += Message.MessageCore.GetPropRewardsBuildLength(propRewards);
            dataLength += Message.MessageCore.GetItemRewardsBuildLength(itemRewards);

            byte[] data = new byte[dataLength];
            int position = 0;

            Buffer.BlockCopy(new int[1] { mission }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            // Prop rewards must come before item rewards, because Unpack reads them in this order.
            position = Message.MessageCore.BuildPropRewards(propRewards, data, position);
            position = Message.MessageCore.BuildItemRewards(itemRewards, data, position);

            return Message.MessageCore.Instance.BuildWithCode(typeof(CleanUpMissionResult), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int mission = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;
            Dictionary<RewardType, int> propRewards = Message.MessageCore.UnpackPropRewards(data, ref position);
            Dictionary<int, int> itemRewards = Message.MessageCore.UnpackItemRewards(data, ref position);
            return new object[]{ mission,propRewards, itemRewards };
        }
    }
}
