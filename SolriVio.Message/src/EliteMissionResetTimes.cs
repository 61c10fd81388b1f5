/*
 * Serializes a stage-to-reset-count map as back-to-back integer pairs with no count prefix; the
 * payload length alone marks where the pairs end.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
	public static class EliteMissionResetTimes
	{
		public static byte[] Build(Dictionary<int, int> resetTimes)
		{
			int dataLength = Message.MessageCore.kInt32Size * 2 * resetTimes.Count;

			byte[] data = new byte[dataLength];

			int position = 0;
			
			foreach(int stage in resetTimes.Keys)
			{
				int count = resetTimes[stage];
				// Copying a two-element int array writes stage and count together. Pairs follow
				// the dictionary's enumeration order, which Unpack does not rely on because it
				// rebuilds a map.
				Buffer.BlockCopy(new int[]{stage,count}, 0, data, position, Message.MessageCore.kInt32Size * 2); position += Message.MessageCore.kInt32Size * 2;
			}
			return Message.MessageCore.Instance.BuildWithCode(typeof(EliteMissionResetTimes), data);
		}
		
		public static object[] Unpack(byte[] data)
		{
			Dictionary<int, int> resetTimes = new Dictionary<int, int>();

			int position = 0;

			while(position < data.Length)
			{
				int stage = BitConverter.ToInt32(data, position);position += Message.MessageCore.kInt32Size;
				int count = BitConverter.ToInt32(data, position);position += Message.MessageCore.kInt32Size;
				resetTimes.Add(stage, count);
			}

			return new object[]{resetTimes};
		}
	}
}
