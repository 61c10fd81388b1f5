	
/*
 * Requests a vitality purchase with an empty payload; Unpack ignores its input and returns an
 * empty array.
 */
namespace SolriVio.Message
{
	// Request buy vitality
	// Default type: Request
	public static class BuyVitality
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(BuyVitality), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
