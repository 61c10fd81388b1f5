	
/*
 * Requests removal of arena challenge cooling with an empty payload; Unpack returns no values.
 */
namespace SolriVio.Message
{
	// Eliminate cooling of arena challenge
	public static class EliminateArenaCooling
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(EliminateArenaCooling), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
