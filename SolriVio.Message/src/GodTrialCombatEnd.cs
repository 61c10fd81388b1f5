/*
 * Carries one 4-byte damage value. Build writes it with Buffer.BlockCopy, and Unpack reads it with
 * BitConverter.
 */
using System;

namespace SolriVio.Message {
    public static class GodTrialCombatEnd {
        public static byte[] Build(int damage) {
            byte[] data = new byte[4];
            Buffer.BlockCopy(new int[] { damage }, 0, data, 0, 4);
            return MessageCore.Instance.BuildWithCode(typeof(GodTrialCombatEnd), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int damage = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { damage };
        }
    }
}
