/*
 * Encodes a multiple index and the experience gained as two integers, in that order. The literal
 * length 8 is two Int32 widths, written in the host's byte order.
 */
using System;

namespace SolriVio.Message
{
    public static class GoddessGainExp
    {
        public static byte[] Build(int multipleIndex, int gainedExp)
        {
            int dataLength = 8;

            byte[] data = new byte[dataLength];
            int position = 0;

            Buffer.BlockCopy(new int[1] { multipleIndex }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            Buffer.BlockCopy(new int[1] { gainedExp }, 0, data, position, Message.MessageCore.kInt32Size);

            return Message.MessageCore.Instance.BuildWithCode(typeof(GoddessGainExp), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;

            // Reads at the same offsets Build wrote to, index first, and returns { multipleIndex,
            // gainedExp }.
            int multipleIndex = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;
            int gainedExp = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;

            return new object[] { multipleIndex, gainedExp };
        }
    }
}
