/*
 * Sends a command string as a UTF-8 payload built by MessageCore, and Unpack decodes the whole
 * buffer back to that string.
 */
namespace SolriVio.Message
{
    public static class GMCommand
    {
        public static byte[] Build(string command)
        {
            return Message.MessageCore.Instance.BuildWithCode(typeof(GMCommand), Message.MessageCore.BuildUTF8String(command));
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { Message.MessageCore.UnpackUTF8String(data) };
        }
    }
}
