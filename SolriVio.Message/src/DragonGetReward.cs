/*
 * A message with no payload: Build sends an empty array under this type's code, and Unpack returns
 * an empty result.
 */
namespace SolriVio.Message {
    public static class DragonGetReward {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(DragonGetReward), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
