/*
 * Packs a monster id and a converted amount as two consecutive 4-byte ints. Unpack reads them at
 * offsets 0 and 4 in the same order, so reordering one side would swap the values.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	//招贤产出人物
	public static class ConjureOutputHero
	{
		public static byte[] Build(int monsterID, int convertedAmount)
		{
			int length = 8;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new int[]{monsterID, convertedAmount}, 0, bytes, index, 8);
			
			return MessageCore.Instance.BuildWithCode(typeof(ConjureOutputHero), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int monsterID = BitConverter.ToInt32(data, index);
			index+=4;
			int convertedAmount = BitConverter.ToInt32(data, index);
			
			return new object[] {monsterID, convertedAmount};
		}
	}
}
