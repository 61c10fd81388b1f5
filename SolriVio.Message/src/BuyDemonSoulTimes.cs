/*
 * Round-trips a single amount as a kInt32Size payload. Build copies the integer in and hands it to
 * MessageCore.Instance.BuildWithCode, and Unpack reads it from the start of the payload.
 */
using System;
namespace SolriVio.Message
{
    public static class BuyDemonSoulTimes
    {
        public static byte[] Build(int amount)
        {
            byte[] binaryData = new byte[MessageCore.kInt32Size];

            Buffer.BlockCopy(new int[1] { amount }, 0, binaryData, 0, MessageCore.kInt32Size);

            return MessageCore.Instance.BuildWithCode(typeof(BuyDemonSoulTimes), binaryData);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int amount = BitConverter.ToInt32(data, position); position += MessageCore.kInt32Size;
            return new object[1] { amount };
        }
    }
}
