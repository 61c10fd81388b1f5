/*
 * Carries no data. Build sends an empty payload, and Unpack returns an empty array whatever it
 * receives.
 */
namespace SolriVio.Message {
    public static class DragonRequireRefresh {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(DragonRequireRefresh), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
