/*
 * Encodes a task id followed by property rewards keyed by RewardType and item rewards keyed by id,
 * sizing and writing both maps with MessageCore's reward helpers. Unpack reads the id at offset 0,
 * then passes a shared ref position through the two reward readers so each starts where the
 * previous one stopped.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class TaskCompleted
    {
        /// <param name="propRewards">getted</param>
        /// <param name="itemRewards">getted</param>
        public static byte[] Build(int taskID, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // The buffer is sized once from the helpers' reported lengths, so each helper's write
            // must fill exactly the length its size function reported.
            int dataLength = 0;
            dataLength += Message.MessageCore.kInt32Size;
            dataLength += Message.MessageCore.GetPropRewardsBuildLength(propRewards);
            dataLength += Message.MessageCore.GetItemRewardsBuildLength(itemRewards);

            byte[] data = new byte[dataLength];
            int position = 0;

            Buffer.BlockCopy(new int[1] { taskID }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            position = Message.MessageCore.BuildPropRewards(propRewards, data, position);
            position = Message.MessageCore.BuildItemRewards(itemRewards, data, position);

            return Message.MessageCore.Instance.BuildWithCode(typeof(TaskCompleted), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int taskID = BitConverter.ToInt32(data, 0); position += Message.MessageCore.kInt32Size;
            Dictionary<RewardType, int> propRewards = Message.MessageCore.UnpackPropRewards(data, ref position);
            Dictionary<int, int> itemRewards = Message.MessageCore.UnpackItemRewards(data, ref position);
            return new object[]{ taskID, propRewards, itemRewards };
        }
    }
}
