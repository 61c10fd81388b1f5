/*
 * Carries only a UID, written with MessageCore's ASCII string helpers into a buffer sized by
 * GetASCIIStringBuildLength and returned alone by Unpack.
 */
namespace SolriVio.Message
{
    public static class PetUpgradeHallowPowerLv
    {
        public static byte[] Build(string UID)
        {
            int byteLength = MessageCore.GetASCIIStringBuildLength(UID);
            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(UID, data, offset);
            return MessageCore.Instance.BuildWithCode(typeof(PetUpgradeHallowPowerLv), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string UID = MessageCore.UnpackASCIIString(data, ref offset);

            return new object[] { UID};
        }
    }
}
