/*
 * Packs a monster id and an amount as two consecutive 4-byte ints in one copy. Unpack reads them
 * at offsets 0 and 4, so the order must stay the same on both sides.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	//因原人物已经招募过，转为将魂
	public static class ConjureOutputSoulOfHero
	{
		public static byte[] Build(int monsterID, int amount)
		{
			int length = 8;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new int[] { monsterID, amount }, 0, bytes, index, 8);
			
			return MessageCore.Instance.BuildWithCode(typeof(ConjureOutputSoulOfHero), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int monsterID = BitConverter.ToInt32(data, index);
			index += 4;
			int amount = BitConverter.ToInt32(data, index);
			
			return new object[] { monsterID, amount };
		}
	}
}
