/*
 * Carries a pet UID string followed by a 4-byte divinity value. Build sizes the buffer as the
 * string's encoded length plus 4. Unpack reads the int from where the string ended.
 */
using SolriVio.Base;
using System;

namespace SolriVio.Message
{
	public static class PetDivinityInfo
	{
		public static byte[] Build(string petUID, int divinity)
		{
			int length = 4;
			length += MessageCore.GetASCIIStringBuildLength(petUID);
			byte[] bytes = new byte[length];
			int index = 0;
			index = MessageCore.BuildASCIIString(petUID, bytes, index);
			// The divinity goes at the index returned for the string, which is also the last 4
			// bytes of the buffer.
			System.Buffer.BlockCopy(new int[]{divinity}, 0, bytes, index, 4);
			
			return MessageCore.Instance.BuildWithCode(typeof(PetDivinityInfo), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			string petUID = MessageCore.UnpackASCIIString(data, ref index);
			int divinity = BitConverter.ToInt32(data, index);

			return new object[] {petUID, divinity };
		}
	}
}
