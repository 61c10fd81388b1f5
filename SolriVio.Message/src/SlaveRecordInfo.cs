/*
 * Encodes a slave record as a MessageCore ASCII UID followed by seven 4-byte integers: index,
 * produced money, robbed money, total force, delta time, level and service period. Unpack returns
 * the UID and the seven values in that order.
 */
using System;

namespace SolriVio.Message {
    public static class SlaveRecordInfo {
        public static byte[] Build(string UID, int slaveIndex, int producedMoney, int robbedMoney, 
                                    int totalForce, int deltaTime, int lv, int servicePeriod) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(UID);
            // 7 × 4 = 28 bytes, matching the 28 copied below.
            byteLength += 4 + 4 + 4 + 4 + 4 + 4 + 4;
            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(UID, data, offset);
            // One BlockCopy writes all seven integers back to back, starting right after the UID.
            Buffer.BlockCopy(new int[] { slaveIndex, producedMoney, robbedMoney, totalForce, deltaTime, lv, servicePeriod }, 0, data, offset, 28);

            return MessageCore.Instance.BuildWithCode(typeof(SlaveRecordInfo), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string UID = MessageCore.UnpackASCIIString(data, ref offset);
            int slaveIndex = BitConverter.ToInt32(data, offset); offset += 4;
            int producedMoney = BitConverter.ToInt32(data, offset); offset += 4;
            int robbedMoney = BitConverter.ToInt32(data, offset); offset += 4;
            int totalForce = BitConverter.ToInt32(data, offset); offset += 4;
            int deltaTime = BitConverter.ToInt32(data, offset); offset += 4;
            int lv = BitConverter.ToInt32(data, offset); offset += 4;
            int servicePeriod = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { UID, slaveIndex, producedMoney, robbedMoney, totalForce, deltaTime, lv, servicePeriod };
        }
    }
}
