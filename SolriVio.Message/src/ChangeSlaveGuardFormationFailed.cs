/*
 * Carries only a slave UID as one MessageCore ASCII string. Build sizes the buffer with
 * GetASCIIStringBuildLength so that BuildASCIIString fills it, and Unpack reads the same string
 * back.
 */
namespace SolriVio.Message {
    public static class ChangeSlaveGuardFormationFailed {
        public static byte[] Build(string slaveUID) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(slaveUID);

            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
            
            return MessageCore.Instance.BuildWithCode(typeof(ChangeSlaveGuardFormationFailed), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
            return new object[] { slaveUID };
        }
    }
}
