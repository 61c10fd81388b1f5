/*
 * Sends a message with no payload; Unpack returns an empty array whatever bytes it gets.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
	public static class TakeHonorReward
	{
		public static byte[] Build()
		{
		    byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(TakeHonorReward), data);
		}

		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}
}
