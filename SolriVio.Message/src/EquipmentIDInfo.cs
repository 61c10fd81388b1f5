/*
 * Packs an equipment type and an id into a fixed 5-byte payload: a type byte at offset 0 and a
 * 4-byte id at offset 1. Unpack mirrors those offsets.
 */
using System;

namespace SolriVio.Message
{
	public static class EquipmentIDInfo
	{
		public static byte[] Build(int equipmentType, int id)
		{			
			int length = 5;
			byte[] bytes = new byte[length];
			
			int index = 0;
			// Only the low 8 bits of equipmentType survive; 300 arrives as 44.
			System.Buffer.BlockCopy(new byte[] { (byte)equipmentType }, 0, bytes, index, 1);
			index += 1;
			System.Buffer.BlockCopy(new int[] { id }, 0, bytes, index, 4);

			return MessageCore.Instance.BuildWithCode(typeof(EquipmentIDInfo), bytes);
		}

		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int equipmentType = data[index];
			index += 1;
			int id = BitConverter.ToInt32(data, index);
			return new object[] {equipmentType, id};
		}
	}
}
