/*
 * Sends one int monster id as a fixed 4-byte payload in native byte order. Unpack reads it from
 * offset 0 with BitConverter.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	//合成人物
	public static class SynthesizeHero
	{
		public static byte[] Build(int monsterID)
		{
			int length = 4;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new int[] { monsterID }, 0, bytes, index, 4);
			
			return MessageCore.Instance.BuildWithCode(typeof(SynthesizeHero), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int monsterID = BitConverter.ToInt32(data, index);
			index += 4;
			
			return new object[] { monsterID };
		}
	}
}
