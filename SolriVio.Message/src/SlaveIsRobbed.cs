/*
 * Encodes a robbed slave's position byte, then the slave name and the robber name, each as a
 * 2-byte UTF-8 byte count followed by its bytes, then the 4-byte harvested amount. Unpack reads
 * them in the same order, and each name's count tells where the next field starts.
 */
using System;
using System.Text;

namespace SolriVio.Message {
    public static class SlaveIsRobbed {
        public static byte[] Build(int slaveIndex, string slaveName, string robberName, int harvestMoney) {
            int offset = 0;
            // 计算总字节数
            int slaveNameByteCount = Encoding.UTF8.GetByteCount(slaveName);
            int robberNameByteCount = Encoding.UTF8.GetByteCount(robberName);    

            // For example, names of 4 and 6 bytes give 1 + (2 + 4) + 4 + (2 + 6) = 19 bytes.
            int byteLength = 1;    // 奴隶位置Byte数量
            byteLength += 2 + slaveNameByteCount; // 被夺奴隶名字byte数量
            byteLength += 4; // 夺取金额bytes的数量
            byteLength += 2 + robberNameByteCount; // 抢夺者昵称的Bytes数量

            byte[] data = new byte[byteLength];
        
            // 奴隶位置
            Buffer.BlockCopy(new byte[] { (byte)slaveIndex }, 0, data, offset, 1); 
            offset += 1;
            
            // 奴隶名称
            Buffer.BlockCopy(new Int16[] { (Int16)slaveNameByteCount }, 0, data, offset, 2);
            offset += 2;
            // GetBytes writes exactly the byte count measured earlier, so offset can move forward
            // by it.
            Encoding.UTF8.GetBytes(slaveName, 0, slaveName.Length, data, offset);
            offset += slaveNameByteCount;

            // 抢夺者昵称
            Buffer.BlockCopy(new Int16[] { (Int16)robberNameByteCount }, 0, data, offset, 2);
            offset += 2;
            Encoding.UTF8.GetBytes(robberName, 0, robberName.Length, data, offset);
            offset += robberNameByteCount;

            //夺取金额
            Buffer.BlockCopy(new int[] { harvestMoney }, 0, data, offset, 4);
            
            return MessageCore.Instance.BuildWithCode(typeof(SlaveIsRobbed), data);

        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int slaveIndex = (int)data[offset]; offset++;
            Int16 slaveNameBytesCount = BitConverter.ToInt16(data, offset); offset += 2;
            string slaveName = Encoding.UTF8.GetString(data, offset, (int)slaveNameBytesCount); offset += slaveNameBytesCount;
            // The robber name is read before the amount, in the order Build wrote them.
            Int16 robberNameBytesCount = BitConverter.ToInt16(data, offset); offset += 2;
            string robberName = Encoding.UTF8.GetString(data, offset, (int)robberNameBytesCount); offset += robberNameBytesCount;
            int harvestMoney = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { slaveIndex, slaveName, robberName, harvestMoney };
        }
    }
}
