/*
 * Returns a gem amount as an integer written at the start of the payload in the host's byte order.
 * Unpack reads it from offset 0 with BitConverter and returns it as the only value.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
	public static class TakeDailyRewardReturn
	{
		public static byte[] Build(int gem)
		{
		    int dataLength = MessageCore.kInt32Size;
		    dataLength += MessageCore.kInt32Size;

		    byte[] data = new byte[dataLength];
		    int position = 0;

		    Buffer.BlockCopy(new int[1]{gem}, 0, data, position, MessageCore.kInt32Size);
		    position += MessageCore.kInt32Size;

			return MessageCore.Instance.BuildWithCode(typeof(TakeDailyRewardReturn), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int position = 0;
			int gem = BitConverter.ToInt32(data, position);
			position += MessageCore.kInt32Size;
			return new object[]{gem};
		}
	}
}
