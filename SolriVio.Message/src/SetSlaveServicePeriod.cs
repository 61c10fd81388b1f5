/*
 * Encodes a slave UID as a MessageCore ASCII string followed by a 4-byte service period. Unpack
 * reads the string, then takes the integer from the offset the string read left behind.
 */
using System;

namespace SolriVio.Message {
    public static class SetSlaveServicePeriod {
        public static byte[] Build(string slaveUID, int servicePeriod) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(slaveUID) + 4;
            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
            // BitConverter.GetBytes produces the 4 bytes in platform order, matching the
            // BitConverter.ToInt32 call in Unpack.
            Buffer.BlockCopy(BitConverter.GetBytes(servicePeriod), 0, data, offset, 4);
            return MessageCore.Instance.BuildWithCode(typeof(SetSlaveServicePeriod), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
            int servicePeriod = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { slaveUID, servicePeriod };
        }
    }
}
