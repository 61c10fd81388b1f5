/*
 * Sends one goddess id as a 4-byte integer payload through BuildWithCode and decodes it back as
 * the sole element of the result array.
 */
using System;
namespace SolriVio.Message
{
    public static class RecruitGoddess
    {
        public static byte[] Build(int goddessID)
        {
            int dataLength = 4;

            byte[] data = new byte[dataLength];

            // Copies kInt32Size bytes from a one-element int array in the host's byte order.
            Buffer.BlockCopy(new int[1] { goddessID }, 0, data, 0, Message.MessageCore.kInt32Size);

            return Message.MessageCore.Instance.BuildWithCode(typeof(RecruitGoddess), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            // Reads the 4-byte goddess id from offset 0.
            int goddessID = BitConverter.ToInt32(data, 0); position += Message.MessageCore.kInt32Size;
            return new object[] { goddessID };
        }
    }
}
