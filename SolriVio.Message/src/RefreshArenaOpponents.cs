	
/*
 * Requests an arena opponents refresh with an empty payload; Unpack returns no values.
 */
namespace SolriVio.Message
{
	// Refresh arena opponents
	public static class RefreshArenaOpponents
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(RefreshArenaOpponents), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
