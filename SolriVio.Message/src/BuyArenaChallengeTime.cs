	
/*
 * Sends an arena challenge-time purchase as an empty payload; Unpack ignores the data and returns
 * no values.
 */
namespace SolriVio.Message
{
	// Buy arena challenge time
	public static class BuyArenaChallengeTime
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(BuyArenaChallengeTime), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
