/*
 * Packs an arena opponent summary into one payload: a character index byte, the UID string, a role
 * byte, a 2-byte-prefixed UTF-8 name, then level, force, ranking and surface as 4-byte values.
 * Build first sums the field sizes so the buffer is exact, then writes at a running index. Unpack
 * reads in the identical order, so the two layouts must change together.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	public static class ArenaOpponentInfo
	{
		public static byte[] Build(int characterIndex, string UID, int role, string name, int level, int force, int ranking, uint surface)
		{
			// The name is sized by UTF-8 byte count, not character count: two characters of 3
			// bytes each need 6 bytes.
			int nameLength = System.Text.Encoding.UTF8.GetByteCount(name);

			int length = 0;
			//CharacterIndex, 1 byte
			length += 1;
			//UID length, size unknow
			length += MessageCore.GetASCIIStringBuildLength(UID);
			//Role, 1byte
			length += 1;
			//Name length, bytes[] length unknow
			length += 2;
			//Name bytes[]
			length += nameLength;
			//Level, int
			length += 4;
			//Force, int
			length += 4;
			//Ranking, int
			length += 4;
			//Aaset surface, uint
			length += 4;
			byte[] bytes = new byte[length];

			int index = 0;
			System.Buffer.BlockCopy(new byte[] { (byte)characterIndex }, 0, bytes, index, 1);
			index += 1;
			index = MessageCore.BuildASCIIString(UID, bytes, index);
			System.Buffer.BlockCopy(new byte[] { (byte)role }, 0, bytes, index, 1);
			index += 1;
			// The prefix tells Unpack how many bytes to decode before the ints; with a 4-byte name
			// the ints start 6 bytes after the role byte.
			System.Buffer.BlockCopy(new short[] { (short)nameLength }, 0, bytes, index, 2);
			index += 2;
			System.Text.Encoding.UTF8.GetBytes(name, 0, name.Length, bytes, index);
			index += nameLength;
			// Level, force and ranking go out in one 12-byte copy, and Unpack reads them as three
			// ints in that order.
			System.Buffer.BlockCopy(new int[] { level, force, ranking }, 0, bytes, index, 12);
			index += 12;
			System.Buffer.BlockCopy(new uint[] { surface }, 0, bytes, index, 4);

			return MessageCore.Instance.BuildWithCode(typeof(ArenaOpponentInfo), bytes);
		}

		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			// Single bytes are read unsigned, so only values 0 to 255 from Build round-trip.
			int characterIndex = data[index];
			index += 1;
			string UID = MessageCore.UnpackASCIIString(data, ref index);
			int role = (int)data[index];
			index += 1;
			short nameLength = BitConverter.ToInt16(data, index);
			index += 2;
			string name = System.Text.Encoding.UTF8.GetString(data, index, nameLength);
			index += nameLength;
			int level = BitConverter.ToInt32(data, index);
			index += 4;
			int force = BitConverter.ToInt32(data, index);
			index += 4;
			int ranking = BitConverter.ToInt32(data, index);
			index += 4;
			uint surface = BitConverter.ToUInt32(data, index);
			return new object[] { characterIndex, UID, role, name, level, force, ranking, surface };
		}
	}
}
