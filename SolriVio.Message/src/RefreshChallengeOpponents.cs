	
namespace SolriVio.Message
{
	// Request refresh challenge opponents info
	// Default type: Request
	public static class RefreshChallengeOpponents
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(RefreshChallengeOpponents), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
