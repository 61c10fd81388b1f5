/*
 * Wraps one int delay as a 4-byte payload. Build copies it in native byte order, and Unpack reads
 * it back with BitConverter from offset 0.
 */
using System;
	
namespace SolriVio.Message
{
	// Response the time of arena challenged cooling delay
	public static class ArenaCoolingDelay
	{
		public static byte[] Build(int delay)
		{			
			int length = 4;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new int[]{delay}, 0, bytes, index, 4);
			
			return MessageCore.Instance.BuildWithCode(typeof(ArenaCoolingDelay), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int delay = BitConverter.ToInt32(data, index);
			
			return new object[]{delay};
		}
	}
}
