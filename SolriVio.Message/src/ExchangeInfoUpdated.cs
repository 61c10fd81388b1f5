/*
 * Reports an exchange count and its ExchangeType as two integers, count first. Unlike Exchange,
 * the type here takes a full integer slot, and Unpack casts that integer back to the enum.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class ExchangeInfoUpdated
    {
        public static byte[] Build(int exchangeTimes, ExchangeType exchangeType)
        {
            int dataLength = Message.MessageCore.kInt32Size * 2;

            byte[] data = new byte[dataLength];

            // A single BlockCopy of a two-element int array writes both fields, and dataLength
            // covers exactly those two integer slots.
            Buffer.BlockCopy(new int[2] { exchangeTimes, (int)exchangeType }, 0, data, 0, dataLength);

            return Message.MessageCore.Instance.BuildWithCode(typeof(ExchangeInfoUpdated), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int exchangeTimes = BitConverter.ToInt32(data, 0); position += Message.MessageCore.kInt32Size;
            ExchangeType exchangeType = (ExchangeType)BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;

            return new object[]{ exchangeTimes, exchangeType };
        }
    }
}
