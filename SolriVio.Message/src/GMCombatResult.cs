/*
 * Wraps a single integer result as a 4-byte payload by copying dataLength bytes from a one-element
 * int array; Unpack reads it from offset 0.
 */
using System;

namespace SolriVio.Message
{
    public static class GMCombatResult
    {
        public static byte[] Build(int result)
        {
            int dataLength = 4;

            byte[] data = new byte[dataLength];

            Buffer.BlockCopy(new int[1] { result }, 0, data, 0, dataLength);

            return Message.MessageCore.Instance.BuildWithCode(typeof(GMCombatResult), data);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { BitConverter.ToInt32(data, 0) };
        }
    }
}
