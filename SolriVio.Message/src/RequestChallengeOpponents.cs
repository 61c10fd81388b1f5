	
/*
 * Requests the challenge opponents with an empty payload. Unpack ignores the data and returns an
 * empty array.
 */
namespace SolriVio.Message
{
	// Request challenge opponents info
	// Default type: Request
	public static class RequestChallengeOpponents
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(RequestChallengeOpponents), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
