/*
 * Encodes an expired slave's position, name and harvested amount: one position byte, a 2-byte
 * UTF-8 byte count, the name bytes, then a 4-byte amount. The name uses UTF-8 with its own length
 * prefix, so it can carry any Unicode text.
 */
using System;
using System.Text;

namespace SolriVio.Message {
    public static class SlaveExpire {
        public static byte[] Build(int slaveIndex, string slaveName, int harvestMoney) {
            int offset = 0;
            // 计算总字节数
            int slaveNameByteCount = Encoding.UTF8.GetByteCount(slaveName);
        

            int byteLength = 1;    // 奴隶位置Byte数量
            byteLength += 2 + slaveNameByteCount; // 到期奴隶名字byte数量
            byteLength += 4; // 夺取金额bytes的数量

            byte[] data = new byte[byteLength];

            // 奴隶位置
            Buffer.BlockCopy(new byte[] { (byte)slaveIndex }, 0, data, offset, 1);
            offset += 1;

            // 奴隶名称
            Buffer.BlockCopy(new Int16[] { (Int16)slaveNameByteCount }, 0, data, offset, 2);
            offset += 2;
            Encoding.UTF8.GetBytes(slaveName, 0, slaveName.Length, data, offset);
            offset += slaveNameByteCount;

            //夺取金额
            Buffer.BlockCopy(new int[] { harvestMoney }, 0, data, offset, 4);

            return MessageCore.Instance.BuildWithCode(typeof(SlaveExpire), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int slaveIndex = (int)data[offset]; offset++;
            Int16 slaveNameBytesCount = BitConverter.ToInt16(data, offset); offset += 2;
            // The prefix tells Unpack where the name ends and the amount begins.
            string slaveName = Encoding.UTF8.GetString(data, offset, (int)slaveNameBytesCount); offset += slaveNameBytesCount;
            int harvestMoney = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { slaveIndex, slaveName, harvestMoney };
        }
    }
}
