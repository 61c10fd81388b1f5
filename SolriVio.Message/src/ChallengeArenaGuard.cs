	
/*
 * Requests an arena guard challenge with an empty payload; Unpack ignores the data and returns no
 * values.
 */
namespace SolriVio.Message
{
	// Request challenge arena guard
	public static class ChallengeArenaGuard
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(ChallengeArenaGuard), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
