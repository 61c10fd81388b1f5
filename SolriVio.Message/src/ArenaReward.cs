/*
 * Serializes a reward map keyed by RewardType through MessageCore's prop-reward helpers. Build
 * asks for the exact length and fills the buffer, and Unpack rebuilds the dictionary starting at
 * offset 0.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
	public static class ArenaReward
	{
		public static byte[] Build(Dictionary<RewardType, int> propRewards)
		{
			int length = MessageCore.GetPropRewardsBuildLength(propRewards);
			byte[] data = new byte[length];
			int index = 0;
			index = MessageCore.BuildPropRewards(propRewards, data, index);

			return MessageCore.Instance.BuildWithCode(typeof(ArenaReward), data);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards(data, ref index);

			return new object[] { propRewards };
		}
	}
}
