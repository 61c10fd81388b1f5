/*
 * Carries one buy-times count as a 4-byte integer, written with Buffer.BlockCopy and read back
 * with BitConverter.ToInt32.
 */
using System;

namespace SolriVio.Message {
    public static class RefreshVipVitalityBuyTimes {
        public static byte[] Build(int times) {
            byte[] data = new byte[4];
            Buffer.BlockCopy(new int[] { times }, 0, data, 0, 4);
            
            return MessageCore.Instance.BuildWithCode(typeof(RefreshVipVitalityBuyTimes), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int times = BitConverter.ToInt32(data, offset); offset += 4;
            return new object[] { times };
        }
    }
}
