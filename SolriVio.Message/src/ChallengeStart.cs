	
/*
 * Carries only a UID string. Build sizes the buffer to the string's encoded length, and Unpack
 * reads the string back from offset 0.
 */
namespace SolriVio.Message
{
	// Client start challenge
	public static class ChallengeStart
	{
		public static byte[] Build(string UID)
		{			
			int length = MessageCore.GetASCIIStringBuildLength(UID);
			byte[] data = new byte[length];
			// The returned index is not needed, because the string fills the whole buffer.
			MessageCore.BuildASCIIString(UID, data, 0);
			
			return MessageCore.Instance.BuildWithCode(typeof(ChallengeStart), data);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			string UID = MessageCore.UnpackASCIIString(data, ref index);
			
			return new object[]{UID};
		}
	}
}
