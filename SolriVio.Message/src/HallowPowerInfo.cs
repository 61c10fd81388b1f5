/*
 * Sends a hallow power level as a single byte followed by any number of 4-byte position values. No
 * count is written, so Unpack takes every remaining 4-byte group as a position.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message {
    public static class HallowPowerInfo {
        public static byte[] Build(int hallowPowerLv, int[] position) {
            // For example, 2 positions give 1 + 8 = 9 bytes.
            int byteLength = 1 + 4 * position.Length;
            
            byte[] data = new byte[byteLength];
            int offset = 0;
            // The level is cut down to one byte, so only 0–255 come back unchanged.
            Buffer.BlockCopy(new byte[] { (byte)hallowPowerLv }, 0, data, offset, 1);
            offset += 1;
            Buffer.BlockCopy(position, 0, data, offset, 4 * position.Length);

            return MessageCore.Instance.BuildWithCode(typeof(HallowPowerInfo), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int hallowPowerLv = Convert.ToInt32(data[offset]);
            offset += 1;
            List<int> position = new List<int>();
            while (offset < data.Length) {
                int positionNumber = BitConverter.ToInt32(data, offset);
                offset += 4;
                position.Add(positionNumber);
            }

            return new object[] { hallowPowerLv, position.ToArray() };
        }
    } 
}
