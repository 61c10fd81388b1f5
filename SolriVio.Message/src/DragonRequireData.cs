/*
 * Payload-free request: Build tags an empty array with this type's code, and Unpack returns no
 * values.
 */
namespace SolriVio.Message {
    public static class DragonRequireData {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(DragonRequireData), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
