	
namespace SolriVio.Message
{
	// Request the delta time of Now - LastChallengeTime
	// Default type: Request
	public static class ArenaGetDeltaTime
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(ArenaGetDeltaTime), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
