/*
 * No body: Build sends an empty byte array under this type's code, and Unpack returns an empty
 * object array.
 */
namespace SolriVio.Message {
    public static class RequestFormationForSlaveGuard {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(RequestFormationForSlaveGuard), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
