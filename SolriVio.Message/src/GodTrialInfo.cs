/*
 * Encodes challenge, damage and goddess id as three 4-byte integers followed by a one-byte
 * first-challenge flag, 13 bytes in all, and decodes them in that order.
 */
using System;

namespace SolriVio.Message {
    public static class GodTrialInfo {
        public static byte[] Build(int challenge, int damage, int goddessId, bool isFirstChallenge) {
            byte[] data = new byte[13];
            int offset = 0;
            // Copying 12 bytes moves all three integers at once, and offset then moves to byte 12
            // for the flag.
            Buffer.BlockCopy(new int[] { challenge, damage, goddessId }, 0, data, offset, 12);
            offset += 12;
            // The bool comes last on the wire, as it does in the parameter list.
            Buffer.BlockCopy(new bool[] { isFirstChallenge }, 0, data, offset, 1);

            return MessageCore.Instance.BuildWithCode(typeof(GodTrialInfo), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int challenge = BitConverter.ToInt32(data, offset); offset += 4;
            int damage = BitConverter.ToInt32(data, offset); offset += 4;
            int goddessId = BitConverter.ToInt32(data, offset); offset += 4;
            // Any nonzero byte at index 12 reads as true.
            bool isFirstChallenge = BitConverter.ToBoolean(data, offset); offset++;
            
            return new object[] { challenge, damage, goddessId, isFirstChallenge };
        }

    }
}
