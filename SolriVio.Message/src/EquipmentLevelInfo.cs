/*
 * Packs an equipment type and a level as two single bytes in one copy. Unpack reads them unsigned
 * at offsets 0 and 1, so only values 0 to 255 round-trip.
 */
using System;

namespace SolriVio.Message
{
	public static class EquipmentLevelInfo
	{
		public static byte[] Build(int equipmentType, int level)
		{
			int length = 2;
			byte[] bytes = new byte[length];
			int index = 0;
			System.Buffer.BlockCopy(new byte[] { (byte)equipmentType, (byte)level }, 0, bytes, index, 2);

			return MessageCore.Instance.BuildWithCode(typeof(EquipmentLevelInfo), bytes);
		}

		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int equipmentType = data[index];
			index += 1;
			int level = data[index];
			index += 1;
			return new object[] { equipmentType, level };
		}
	}
}
