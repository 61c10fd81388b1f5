/*
 * Two 4-byte integers, type then monster group, fill an 8-byte payload. Build copies them with one
 * BlockCopy, and Unpack reads them back with BitConverter in the same order.
 */
using System;

namespace SolriVio.Message {
    public static class DragonRecieveRefresh {
        public static byte[] Build(int type, int monsterGroup) {
            byte[] data = new byte[8];
            Buffer.BlockCopy(new int[] { type, monsterGroup }, 0, data, 0, 8);
            return MessageCore.Instance.BuildWithCode(typeof(DragonRecieveRefresh), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int type = BitConverter.ToInt32(data, offset); offset += 4;
            int monsterGroup = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { type, monsterGroup };
        }
    }
}
