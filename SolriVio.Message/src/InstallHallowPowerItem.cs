/*
 * Carries a single position as one 4-byte integer. Build writes it with Buffer.BlockCopy, and
 * Unpack reads it back with BitConverter.
 */
using System;

namespace SolriVio.Message {
    public static class InstallHallowPowerItem {
        public static byte[] Build(int pos) {
            byte[] data = new byte[4];
            Buffer.BlockCopy(new int[] { pos }, 0, data, 0, 4);
            return MessageCore.Instance.BuildWithCode(typeof(InstallHallowPowerItem), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int pos = BitConverter.ToInt32(data, offset); offset += 4;
            return new object[] { pos };
        }
    }
}
