/*
 * Carries one reason value for a refused arena challenge. Build writes it as a one-byte payload,
 * and Unpack reads that byte back as an int.
 */
using System;
	
namespace SolriVio.Message
{
	// ArenaChallengeInvalid
	// Reason
	// 0: Player can't challenge
	public static class ArenaChallengeInvalid
	{
		public static byte[] Build(int invalidType)
		{			
			int length = 1;
			byte[] bytes = new byte[length];
			int index = 0;
			// The cast keeps only the low 8 bits, so only reasons 0 to 255 round-trip; 256 would
			// arrive as 0.
			System.Buffer.BlockCopy(new byte[]{(byte)invalidType}, 0, bytes, index, 1);
			
			return MessageCore.Instance.BuildWithCode(typeof(ArenaChallengeInvalid), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			int invalidType = Convert.ToInt32(data[index]);
			
			return new object[]{invalidType};
		}
	}
}
