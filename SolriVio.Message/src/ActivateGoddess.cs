/*
 * Sends a goddess UID as a MessageCore ASCII string payload; Unpack decodes the whole buffer back
 * to that one string.
 */
namespace SolriVio.Message
{
    public static class ActivateGoddess
    {
        public static byte[] Build(string goddessUID)
        {
            return MessageCore.Instance.BuildWithCode(typeof(ActivateGoddess), MessageCore.BuildASCIIString(goddessUID));
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[1] { MessageCore.UnpackASCIIString(data) };
        }
    }
}
