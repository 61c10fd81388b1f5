/*
 * Sends one int amount as a fixed 4-byte payload. Unpack reads it from offset 0 with BitConverter,
 * which uses the same native byte order that BlockCopy wrote.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	//招贤产出信仰
	public static class ConjureOutputFaith
	{
		public static byte[] Build(int amount)
		{
			int length = 4;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new int[]{amount}, 0, bytes, index, 4);
			
			return MessageCore.Instance.BuildWithCode(typeof(ConjureOutputFaith), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int amount = BitConverter.ToInt32(data, index);
			
			return new object[] {amount};
		}
	}
}
