/*
 * Sends one slave UID as a MessageCore ASCII string. The buffer length comes from
 * GetASCIIStringBuildLength, and Unpack reads the string back from offset 0.
 */
namespace SolriVio.Message {
    public static class LiberateSlave {
        public static byte[] Build(string slaveUID) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(slaveUID);
            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
            return MessageCore.Instance.BuildWithCode(typeof(LiberateSlave), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
            return new object[] { slaveUID };
        }
    }
}
