/*
 * Sends the common conjure request as an empty payload; Unpack returns no values.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
	//普通招贤
	public static class CommonConjure
	{
		public static byte[] Build()
		{
			return MessageCore.Instance.BuildWithCode(typeof(CommonConjure), new byte[0]);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[] {};
		}
	}
}
