/*
 * Encodes a skill as two 4-byte ints in native byte order, id then level, in one 8-byte copy.
 * Unpack reads them back at offsets 0 and 4.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	public static class SkillInfo
	{
		public static byte[] Build(int id, int lv)
		{			
			int length = 8;
			byte[] bytes = new byte[length];
			
			int index = 0;
			System.Buffer.BlockCopy(new int[] { id, lv }, 0, bytes, index, 8);
			
			return MessageCore.Instance.BuildWithCode(typeof(SkillInfo), bytes);
		}

		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int id = BitConverter.ToInt32(data, index);
			index += 4;
			int lv = BitConverter.ToInt32(data, index);
			index += 4;
			
			return new object[] { id, lv };
		}
	}
}
