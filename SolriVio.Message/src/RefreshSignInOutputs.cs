/*
 * Sends four integer arrays (types, ids, amounts, classifies) as a 16-byte header holding their
 * four lengths, followed by each array's integers in that order. Unpack reads the header, uses
 * each length to find where one array ends and the next begins, and returns four int arrays in the
 * same order.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message {
    public static class RefreshSignInOutputs {
        public static byte[] Build(int[] types, int[] ids, int[] amounts, int[] classifies) {
            // The buffer is sized from types.Length alone: the 16-byte header plus four arrays of
            // types.Length integers. For example, 3 entries each give 16 + 48 = 64 bytes.
            int byteLength = 4 * types.Length * 4 + 4 * 4;
            byte[] data = new byte[byteLength];
            int offset = 0;
            Buffer.BlockCopy(new int[] { types.Length, ids.Length, amounts.Length, classifies.Length }, 0, data, offset, 4 * 4);
            offset += 16;
            // Each copy moves offset forward by the bytes just written, so the arrays follow one
            // another with no gaps.
            Buffer.BlockCopy(types, 0, data, offset, 4 * types.Length);
            offset += 4 * types.Length;
            Buffer.BlockCopy(ids, 0, data, offset, 4 * ids.Length);
            offset += 4 * ids.Length;
            Buffer.BlockCopy(amounts, 0, data, offset, 4 * amounts.Length);
            offset += 4 * amounts.Length;
            Buffer.BlockCopy(classifies, 0, data, offset, 4 * classifies.Length);
            offset += 4 * classifies.Length;

            return MessageCore.Instance.BuildWithCode(typeof(RefreshSignInOutputs), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            int typeOutputLength = BitConverter.ToInt32(data, offset); offset += 4;
            int idOutputLength = BitConverter.ToInt32(data, offset); offset += 4;
            int amountOutputLength = BitConverter.ToInt32(data, offset); offset += 4;
            int classifyOutputLength = BitConverter.ToInt32(data, offset); offset += 4;

            // curOffset marks where the current array starts. Each loop reads until length × 4
            // bytes are used, so a length of 0 leaves that array empty.
            int curOffset;
            List<int> typeOutputs = new List<int>();
            curOffset = offset;
            while (offset < curOffset + typeOutputLength * 4) {
                int type = BitConverter.ToInt32(data, offset); offset += 4;
                typeOutputs.Add(type);
            }
            
            List<int> idOutputs = new List<int>();
            curOffset = offset;
            while (offset < curOffset + idOutputLength * 4) {
                int id = BitConverter.ToInt32(data, offset); offset += 4;
                idOutputs.Add(id);
            }
            
            List<int> amountOutputs = new List<int>();
            curOffset = offset;
            while (offset < curOffset + amountOutputLength * 4) {
                int amount = BitConverter.ToInt32(data, offset); offset += 4;
                amountOutputs.Add(amount);
            }

            List<int> classifyOutputs = new List<int>();
            curOffset = offset;
            while (offset < curOffset + classifyOutputLength * 4) {
                int classify = BitConverter.ToInt32(data, offset); offset += 4;
                classifyOutputs.Add(classify);
            }

            return new object[] { typeOutputs.ToArray(), idOutputs.ToArray(), amountOutputs.ToArray(), classifyOutputs.ToArray() };
        }
    }
}
