/*
 * Encodes a UID as a MessageCore ASCII string followed by a 4-byte position, and decodes the two
 * in that order.
 */
using System;

namespace SolriVio.Message
{
    public static class PetInstallHallowPowerItem
    {
        public static byte[] Build(string UID, int pos)
        {
            int byteLength = MessageCore.GetASCIIStringBuildLength(UID) + 4;
            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(UID, data, offset);
            // The position goes at the offset BuildASCIIString returned, filling the 4 bytes
            // reserved in byteLength.
            Buffer.BlockCopy(new int[] { pos }, 0, data, offset, 4);

            return MessageCore.Instance.BuildWithCode(typeof(PetInstallHallowPowerItem), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string UID = MessageCore.UnpackASCIIString(data, ref offset);
            int pos = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { UID, pos };
        }
    }
}
