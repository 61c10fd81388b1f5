/*
 * Encodes a slave UID as a MessageCore ASCII string followed by a 4-byte harvest amount. Build
 * adds 4 to the string's length to make room for the integer.
 */
using System;

namespace SolriVio.Message {
    public static class LiberateSlaveSucceeded {
        public static byte[] Build(string slaveUID, int harvestMoney) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(slaveUID) + 4;
            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
            // BuildASCIIString returns the offset just past the string, which is where the amount
            // is written.
            Buffer.BlockCopy(BitConverter.GetBytes(harvestMoney), 0, data, offset, 4);
            return MessageCore.Instance.BuildWithCode(typeof(LiberateSlaveSucceeded), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
            // The ref offset left after the UID is read locates the amount.
            int harvestMoney = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { slaveUID, harvestMoney };
        }
    }
}
