/*
 * Carries only a pet UID string as the whole payload. Build sizes the buffer to the string's
 * encoded length and writes it from offset 0; Unpack returns the string alone.
 */
namespace SolriVio.Message
{
    public static class UpgradePetDivinity
    {
        public static byte[] Build(string UID)
        {
            int length = MessageCore.GetASCIIStringBuildLength(UID);
            byte[] data = new byte[length];
            int index = 0;

            // No index is kept because nothing follows the string.
            MessageCore.BuildASCIIString(UID, data, index);

            return MessageCore.Instance.BuildWithCode(typeof(UpgradePetDivinity), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref index);

            return new object[] { petUID };
        }
    }
}
