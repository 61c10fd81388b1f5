/*
 * Requests a vitality receive with an empty payload; Unpack ignores its input and returns no
 * values.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
	// Request recieve vitality
	// Default type: Request
	public static class RecieveVitality
	{
		public static byte[] Build()
		{
			byte[] bytes = new byte[0];
			
			return MessageCore.Instance.BuildWithCode(typeof(RecieveVitality), bytes);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[]{  };
		}
	}
}
