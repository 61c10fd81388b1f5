/*
 * Signal-only message: the payload is empty, so Build passes zero bytes to MessageCore and Unpack
 * yields nothing.
 */
namespace SolriVio.Message {
    public static class DragonNextDay {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(DragonNextDay), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
