/*
 * Sends one ExchangeType as a single byte. Build narrows the enum with a byte cast and Unpack
 * casts data[0] back, so only underlying values from 0 to 255 round-trip unchanged.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class Exchange
    {
        public static byte[] Build(ExchangeType exchangeType)
        {
            int dataLength = Message.MessageCore.kByteSize;

            byte[] data = new byte[dataLength];

            Buffer.BlockCopy(new byte[1] { (byte)exchangeType }, 0, data, 0, Message.MessageCore.kByteSize);

            return Message.MessageCore.Instance.BuildWithCode(typeof(Exchange), data);
        }

        public static object[] Unpack(byte[] data)
        {
            ExchangeType exchangeType = (ExchangeType)data[0];

            return new object[1]{ exchangeType };
        }
    }
}
