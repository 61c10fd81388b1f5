	
/*
 * Requests the arena guard with an empty payload; Unpack ignores the data and returns nothing.
 */
namespace SolriVio.Message
{
	// Request arena guard
	public static class RequestArenaGuard
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(RequestArenaGuard), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
