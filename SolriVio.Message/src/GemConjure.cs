/*
 * Sends the gem conjure request as an empty payload; Unpack returns no values.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
	//金砖招贤
	public static class GemConjure
	{
		public static byte[] Build()
		{
			return MessageCore.Instance.BuildWithCode(typeof(GemConjure), new byte[0]);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[] {};
		}
	}
}
