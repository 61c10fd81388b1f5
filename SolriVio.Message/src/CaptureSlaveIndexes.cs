/*
 * Serializes an array of slave indexes as raw 4-byte integers with no count prefix and hands the
 * payload to MessageCore tagged with this class's type. Unpack reads integers until the payload
 * ends.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message {
    public static class CaptureSlaveIndexes {
        public static byte[] Build(int[] slaveIndexes) {
            int byteLength = 4 * slaveIndexes.Length;
            byte[] data = new byte[byteLength];
            int offset = 0;
            Buffer.BlockCopy(slaveIndexes, 0, data, offset, 4 * slaveIndexes.Length);

            return MessageCore.Instance.BuildWithCode(typeof(CaptureSlaveIndexes), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            List<int> slaveIndexes = new List<int>();
            // The loop stops at the payload end, so an empty payload gives an empty list, and
            // Unpack returns a List<int>, not an array.
            while(offset < data.Length) {
                int slaveIndex = BitConverter.ToInt32(data, offset); offset += 4;
                slaveIndexes.Add(slaveIndex);
            }

            return new object[] { slaveIndexes };
        }
    }
}
