/*
 * Sends a goddess UID as a MessageCore ASCII string, sized with GetASCIIStringBuildLength and
 * written from position 0. Unpack reads the string back through a ref position and returns it as
 * the only value.
 */
namespace SolriVio.Message
{
    public static class UpgradeGoddess
    {
        public static byte[] Build(string goddessUID)
        {
            int dataLength = 0;
            dataLength += Message.MessageCore.GetASCIIStringBuildLength(goddessUID);

            byte[] data = new byte[dataLength];
            int position = 0;

            position = Message.MessageCore.BuildASCIIString(goddessUID, data, position);

            return Message.MessageCore.Instance.BuildWithCode(typeof(UpgradeGoddess), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;

            string goddessUID = Message.MessageCore.UnpackASCIIString(data, ref position);

            return new object[]{ goddessUID };
        }
    }
}
