	
/*
 * Requests removal of challenge cooling with an empty payload; Unpack ignores its input and
 * returns nothing.
 */
namespace SolriVio.Message
{
	// Eliminate cooling of challenge
	public static class EliminateChallengeCooling
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(EliminateChallengeCooling), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
