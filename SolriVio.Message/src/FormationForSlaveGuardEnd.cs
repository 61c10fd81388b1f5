/*
 * No payload: Build sends an empty byte array with this type's code, and Unpack returns an empty
 * object array.
 */
namespace SolriVio.Message {
    public static class FormationForSlaveGuardEnd {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(FormationForSlaveGuardEnd), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
