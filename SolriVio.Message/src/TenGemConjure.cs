/*
 * Sends the ten gem conjure request as an empty payload; Unpack returns no values.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
	//10次金砖招贤
	public static class TenGemConjure
	{
		public static byte[] Build()
		{
			return MessageCore.Instance.BuildWithCode(typeof(TenGemConjure), new byte[0]);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[] {};
		}
	}
}
