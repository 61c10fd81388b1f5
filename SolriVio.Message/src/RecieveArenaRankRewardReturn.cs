/*
 * Answers an arena rank reward request with one int delta time as a 4-byte payload in native byte
 * order. Unpack reads it from offset 0.
 */
using System;
	
namespace SolriVio.Message
{
	// Recieve arena rank reward return
	public static class RecieveArenaRankRewardReturn
	{
		public static byte[] Build(int deltaTime)
		{			
			int length = 4;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new int[]{deltaTime}, 0, bytes, index, 4);
			
			return MessageCore.Instance.BuildWithCode(typeof(RecieveArenaRankRewardReturn), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int deltaTime = BitConverter.ToInt32(data, index);
			
			return new object[]{deltaTime};
		}
	}
}
