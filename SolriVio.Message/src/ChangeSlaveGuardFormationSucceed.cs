/*
 * Carries a single slave UID. Build measures it with GetASCIIStringBuildLength, writes it with
 * BuildASCIIString into a buffer of exactly that size, and Unpack returns it as the only value.
 */
namespace SolriVio.Message {
    public static class ChangeSlaveGuardFormationSucceed {
        public static byte[] Build(string slaveUID) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(slaveUID);
            
            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
            
            return MessageCore.Instance.BuildWithCode(typeof(ChangeSlaveGuardFormationSucceed), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
            return new object[] { slaveUID };
        }
    }
}
