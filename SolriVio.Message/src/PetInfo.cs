/*
 * Encodes a pet as its UID string followed by three 4-byte ints: id, divinity and star level. The
 * buffer is 12 bytes plus the string's encoded length. Unpack reads the ints in that order from
 * where the string ended.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
	public static class PetInfo
	{
		public static byte[] Build(string uid, int id, int divinity, int starLevel)
		{
			int length = 12 + MessageCore.GetASCIIStringBuildLength(uid);
			byte[] bytes = new byte[length];
			int index = 0;
			index = MessageCore.BuildASCIIString(uid, bytes, index);
			// A single 12-byte copy writes all three ints in native byte order, which matches the
			// three BitConverter reads in Unpack.
			System.Buffer.BlockCopy(new int[]{id, divinity, starLevel}, 0, bytes, index, 12);
			
			return MessageCore.Instance.BuildWithCode(typeof(PetInfo), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			string uid = MessageCore.UnpackASCIIString(data, ref index);
			int id = BitConverter.ToInt32(data, index);
			index+=4;
			int divinity = BitConverter.ToInt32(data, index);
			index += 4;
			int starLevel = BitConverter.ToInt32(data, index);
			index += 4;

			return new object[] { uid, id, divinity, starLevel };
		}
	}
}
