/*
 * Carries only a pet UID string. Build writes it at offset 0 into a buffer of its exact encoded
 * length, and Unpack reads it back and returns it alone.
 */
namespace SolriVio.Message
{
    public static class UpgradePetStarLevel
    {
        public static byte[] Build(string petUID)
        {
            int length = MessageCore.GetASCIIStringBuildLength(petUID);
            byte[] data = new byte[length];
            int index = 0;

            // No index is kept because nothing follows the string.
            MessageCore.BuildASCIIString(petUID, data, index);

            return MessageCore.Instance.BuildWithCode(typeof(UpgradePetStarLevel), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref index);

            return new object[] { petUID };
        }
    }
}
