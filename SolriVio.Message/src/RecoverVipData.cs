/*
 * Empty payload: Build sends just this type's code, and Unpack returns an empty array.
 */
namespace SolriVio.Message {
    public static class RecoverVipData {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(RecoverVipData), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
