/*
 * Flattens a stage-to-count map into consecutive integer pairs, stage then count, and rebuilds the
 * map by reading pairs until the payload ends.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
	public static class EliteMissionChallengeRecords
	{
		public static byte[] Build(Dictionary<int, int> records)
		{
			// Each entry takes two integers, so three records fill six integer slots. An empty map
			// gives an empty payload, which Unpack turns into an empty dictionary.
			int dataLength = Message.MessageCore.kInt32Size * 2 * records.Count;

			byte[] data = new byte[dataLength];

			int position = 0;
			
			foreach(int stage in records.Keys)
			{
				int count = records[stage];
				Buffer.BlockCopy(new int[]{stage,count}, 0, data, position, Message.MessageCore.kInt32Size * 2); position += Message.MessageCore.kInt32Size * 2;
			}
			return Message.MessageCore.Instance.BuildWithCode(typeof(EliteMissionChallengeRecords), data);
		}
		
		public static object[] Unpack(byte[] data)
		{
			Dictionary<int, int> records = new Dictionary<int, int>();

			int position = 0;

			while(position < data.Length)
			{
				int stage = BitConverter.ToInt32(data, position);position += Message.MessageCore.kInt32Size;
				int count = BitConverter.ToInt32(data, position);position += Message.MessageCore.kInt32Size;
				records.Add(stage, count);
			}

			return new object[]{records};
		}
	}
}
