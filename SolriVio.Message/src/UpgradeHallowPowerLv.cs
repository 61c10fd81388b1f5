/*
 * Payload-free message: Build sends zero bytes with this type's code, and Unpack returns nothing.
 */
namespace SolriVio.Message {
    public static class UpgradeHallowPowerLv {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(UpgradeHallowPowerLv), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
