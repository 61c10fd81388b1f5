/*
 * Serializes dragon state as a one-byte cooling flag followed by five 4-byte integers, 21 bytes in
 * all, and Unpack returns the six values in parameter order.
 */
using System;

namespace SolriVio.Message {
    public static class DragonRecieveData {
        public static byte[] Build(bool isCooling, int delatatime, int challengeTimes, int totalGem, int type, int monsterGroup) {
            int byteLength = 4 + 4 + 4 + 4 + 4 + 1;
            byte[] data = new byte[byteLength];
            int offset = 0;
            // The flag comes first, so every integer after it starts one byte off a 4-byte
            // boundary, and Unpack must read the bool before the integers.
            Buffer.BlockCopy(new bool[] { isCooling }, 0, data, offset, 1);
            offset += 1;
            Buffer.BlockCopy(new int[] { delatatime, challengeTimes, totalGem, type, monsterGroup }, 0, data, offset, 4 * 5);

            return MessageCore.Instance.BuildWithCode(typeof(DragonRecieveData), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            // BitConverter.ToBoolean treats any nonzero byte as true.
            bool isCooling = BitConverter.ToBoolean(data, offset); offset += 1;
            int deltatime = BitConverter.ToInt32(data, offset); offset += 4;
            int challengeTimes = BitConverter.ToInt32(data, offset); offset += 4;
            int totalGem = BitConverter.ToInt32(data, offset); offset += 4;
            int type = BitConverter.ToInt32(data, offset); offset += 4;
            int monsterGroup = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { isCooling, deltatime, challengeTimes, totalGem, type, monsterGroup };
        }
    }
}
