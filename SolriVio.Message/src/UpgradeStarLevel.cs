/*
 * Sends the star level upgrade request as an empty payload; Unpack returns no values.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
	public static class UpgradeStarLevel
	{
		public static byte[] Build()
		{
			return MessageCore.Instance.BuildWithCode(typeof(UpgradeStarLevel), new byte[0]);
		}

		public static object[] Unpack(byte[] data)
		{
			return new object[] {};
		}
	}
}
