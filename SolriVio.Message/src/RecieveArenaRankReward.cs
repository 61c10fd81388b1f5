	
/*
 * Requests the arena rank reward with an empty payload; Unpack returns no values.
 */
namespace SolriVio.Message
{
	// Recieve arena rank reward
	public static class RecieveArenaRankReward
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(RecieveArenaRankReward), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
