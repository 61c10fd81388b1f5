/*
 * Carries only an equipment UID string. Build writes it at offset 0 into a buffer of its exact
 * encoded length, and Unpack reads it back.
 */
namespace SolriVio.Message
{
	public static class UpgradeEquipmentQuality
	{
		public static byte[] Build(string uid)
		{
			int length = MessageCore.GetASCIIStringBuildLength(uid);
			byte[] data = new byte[length];
			int index = 0;
			MessageCore.BuildASCIIString(uid, data, index);
			
			return MessageCore.Instance.BuildWithCode(typeof(UpgradeEquipmentQuality), data);
		}
		
		public static object[] Unpack(byte[] data)
		{
			int index = 0;
			string uid = MessageCore.UnpackASCIIString(data, ref index);
			
			return new object[] { uid };
		}
	}
}
