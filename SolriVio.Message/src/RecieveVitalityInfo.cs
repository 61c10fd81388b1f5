/*
 * Packs a received flag and a delta time into a fixed 5-byte payload: one bool byte at offset 0,
 * then a 4-byte int at offset 1. Unpack mirrors those offsets.
 */
using System;

namespace SolriVio.Message
{
	// Recieve vitality info: whether recieved, and delta time
	public static class RecieveVitalityInfo
	{
		public static byte[] Build(bool hasRecieve, int deltaTime)
		{
			int length = 0;							
			length += 5;
			byte[] bytes = new byte[length];
			int index = 0;
			// Buffer.BlockCopy handles bool as a one-byte primitive, so the flag takes exactly one
			// byte.
			System.Buffer.BlockCopy(new bool[]{hasRecieve}, 0, bytes, index, 1);
			index += 1;
			System.Buffer.BlockCopy(new int[]{deltaTime}, 0, bytes, index, 4);
			
			return MessageCore.Instance.BuildWithCode(typeof(RecieveVitalityInfo), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			// BitConverter.ToBoolean treats any nonzero byte as true.
			bool hasRecieve = BitConverter.ToBoolean(data, index);
			index += 1;
			int deltaTime = BitConverter.ToInt32(data, index);
			index += 4;
			
			return new object[]{hasRecieve, deltaTime};
		}
	}
}
