/*
 * Carries a pet UID string followed by a 4-byte star level. Build sizes the buffer as the string's
 * encoded length plus 4. Unpack reads the int from where the string ended.
 */
using System;

namespace SolriVio.Message
{
	public static class PetStarLevelInfo
	{
		public static byte[] Build(string petUID, int starLevel)
		{
			int length = 4;
			length += MessageCore.GetASCIIStringBuildLength(petUID);
			byte[] bytes = new byte[length];
			int index = 0;
			index = MessageCore.BuildASCIIString(petUID, bytes, index);
			// The star level takes the last 4 bytes, at the index returned for the string.
			System.Buffer.BlockCopy(new int[]{starLevel}, 0, bytes, index, 4);
			
			return MessageCore.Instance.BuildWithCode(typeof(PetStarLevelInfo), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			string petUID = MessageCore.UnpackASCIIString(data, ref index);
			int starLevel = BitConverter.ToInt32(data, index);

			return new object[] { petUID, starLevel };
		}
	}
}
