/*
 * Encodes a node level as a single 4-byte integer payload and decodes it again. Build copies the
 * value in and wraps the payload with MessageCore.Instance.BuildWithCode under this class's Type.
 * Unpack reads the integer back from offset 0.
 */
using System;
namespace SolriVio.Message
{
    public static class ActivateGalaxyNode
    {
        public static byte[] Build(int nodeLevel)
        {
            int dataLength = 4;

            byte[] data = new byte[dataLength];

            Buffer.BlockCopy(new int[1] { nodeLevel }, 0, data, 0, Message.MessageCore.kInt32Size);

            return Message.MessageCore.Instance.BuildWithCode(typeof(ActivateGalaxyNode), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int nodeLevel = BitConverter.ToInt32(data, 0); position += Message.MessageCore.kInt32Size;
            return new object[] { nodeLevel };
        }
    }
}
