/*
 * Sends the ten common conjure request as an empty payload; Unpack returns no values.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
	//10次普通招贤
	public static class TenCommonConjure
	{
		public static byte[] Build()
		{
			return MessageCore.Instance.BuildWithCode(typeof(TenCommonConjure), new byte[0]);
		}
		
		public static object[] Unpack(byte[] data)
		{
			return new object[] {};
		}
	}
}
