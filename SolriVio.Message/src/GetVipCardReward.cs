/*
 * An empty-body message: only the type code travels, and Unpack has nothing to decode.
 */
namespace SolriVio.Message {
    public static class GetVipCardReward {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(GetVipCardReward), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
