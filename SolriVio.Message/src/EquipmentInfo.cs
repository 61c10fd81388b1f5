/*
 * Encodes an equipment record as a type byte, the UID string, a 4-byte id and a level byte. Build
 * sums those sizes so the buffer is exact, then writes at a running index. Unpack reads the same
 * order back, so the two sides must change together.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	public static class EquipmentInfo
	{
		public static byte[] Build(int equipmentType, string UID, int id, int level)
		{
			int length = 0;
			//EquipmentType, 1 byte
			length += 1;
			//UID length, size unknow
			length += MessageCore.GetASCIIStringBuildLength(UID);
			//ID, 4 byte
			length += 4;
			//Level, 1 byte
			length += 1;
			byte[] bytes = new byte[length];
			
			int index = 0;
			System.Buffer.BlockCopy(new byte[] { (byte)equipmentType }, 0, bytes, index, 1);
			index += 1;
			// The index after the string decides where the id goes, whatever the UID's length.
			index = MessageCore.BuildASCIIString(UID, bytes, index);
			System.Buffer.BlockCopy(new int[] { id }, 0, bytes, index, 4);
			index += 4;
			// Level is stored as a single byte, so only levels 0 to 255 round-trip; 256 comes back
			// as 0.
			System.Buffer.BlockCopy(new byte[] { (byte)level }, 0, bytes, index, 1);

			return MessageCore.Instance.BuildWithCode(typeof(EquipmentInfo), bytes);
		}

		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int equipmentType = data[index];
			index += 1;
			string UID = MessageCore.UnpackASCIIString(data, ref index);
			int id = BitConverter.ToInt32(data, index);
			index += 4;
			int level = data[index];
			return new object[] {equipmentType, UID, id, level};
		}
	}
}
