/*
 * Carries two reward maps and no other fields: property rewards keyed by RewardType, then item
 * rewards keyed by item id. MessageCore's reward helpers supply the sizes and write the bytes,
 * each returning the position after its section. Unpack reads the sections in the same order
 * through a shared ref position.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class EliteMissionBonus
    {
        public static byte[] Build(Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            int dataLength = 0;

            dataLength += Message.MessageCore.GetPropRewardsBuildLength(propRewards);
            dataLength += Message.MessageCore.GetItemRewardsBuildLength(itemRewards);

            byte[] data = new byte[dataLength];
            int position = 0;

            // Swapping these two calls would shift the sections relative to what Unpack expects.
            position = Message.MessageCore.BuildPropRewards(propRewards, data, position);
            position = Message.MessageCore.BuildItemRewards(itemRewards, data, position);

            return Message.MessageCore.Instance.BuildWithCode(typeof(EliteMissionBonus), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            Dictionary<RewardType, int> propRewards = Message.MessageCore.UnpackPropRewards(data, ref position);
            Dictionary<int, int> itemRewards = Message.MessageCore.UnpackItemRewards(data, ref position);
            return new object[] { propRewards, itemRewards };
        }
    }
}
