/*
 * Empty-payload message: Build sends only the type code through MessageCore, and Unpack ignores
 * the data and returns no values.
 */
namespace SolriVio.Message {
    public static class DragonClearCoolingTime {
        public static byte[] Build() {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(DragonClearCoolingTime), data);
        }

        public static object[] Unpack(byte[] data) {
            return new object[0];
        }
    }
}
