/*
 * Carries a single guide id as a 4-byte payload, the literal 4 being an Int32's width. Unpack
 * reads the value back from offset 0.
 */
using System;
namespace SolriVio.Message
{
    public static class CompleteNewbieGuide
    {
        public static byte[] Build(int guideID)
        {
            int dataLength = 4;

            byte[] data = new byte[dataLength];

            Buffer.BlockCopy(new int[1] { guideID }, 0, data, 0, Message.MessageCore.kInt32Size);

            return Message.MessageCore.Instance.BuildWithCode(typeof(CompleteNewbieGuide), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int guideID = BitConverter.ToInt32(data, 0); position += Message.MessageCore.kInt32Size;
            return new object[] { guideID };
        }
    }
}
