/*
 * Follows HallowPowerInfo's layout with a UID in front: the UID as a MessageCore ASCII string, a
 * one-byte level, then 4-byte positions with no count. Unpack reads positions until the payload
 * ends.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
    public static class PetHallowPowerInfo
    {
        public static byte[] Build(string UID, int hallowPowerLv, int[] position)
        {
            int byteLength = MessageCore.GetASCIIStringBuildLength(UID);
            // For example, 3 positions add 1 + 12 = 13 bytes to the UID's encoded length.
            byteLength += 1 + 4 * position.Length;

            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(UID, data, offset);
            // The level is cast to a byte, so only 0–255 come back unchanged.
            Buffer.BlockCopy(new byte[] { (byte)hallowPowerLv }, 0, data, offset, 1);
            offset += 1;
            Buffer.BlockCopy(position, 0, data, offset, 4 * position.Length);

            return MessageCore.Instance.BuildWithCode(typeof(PetHallowPowerInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string UID = MessageCore.UnpackASCIIString(data, ref offset);
            int hallowPowerLv = Convert.ToInt32(data[offset]);
            offset += 1;
            List<int> position = new List<int>();
            // Everything after the level byte is treated as positions, so the level must sit right
            // after the UID.
            while (offset < data.Length)
            {
                int positionNumber = BitConverter.ToInt32(data, offset);
                offset += 4;
                position.Add(positionNumber);
            }

            return new object[] { UID, hallowPowerLv, position.ToArray() };
        }
    }
}
