/*
 * Sends a map from mission ID to an integer progress value: a 4-byte entry count, then for each
 * entry an ASCII ID written through MessageCore and a 4-byte value. Unpack decides how many pairs
 * to read from the count, not from the payload length.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message {
    public static class UpdateMissionRages {
        public static byte[] Build(Dictionary<string, int> missionRages) {
            int missionAmount = missionRages.Count;
            int byteLength = 0;
            byteLength += 4; //任务数
            // The length is summed entry by entry before allocation, because each ID's encoded
            // length varies.
            foreach (KeyValuePair<string, int> missionRagePair in missionRages) {
                byteLength += MessageCore.GetASCIIStringBuildLength(missionRagePair.Key); //任务ID
                byteLength += 4; //任务进度
            }
            byte[] data = new byte[byteLength];
            
            int offset = 0;
            Buffer.BlockCopy(new int[] { missionAmount }, 0, data, offset, 4);
            offset += 4;
            // Both loops walk the same dictionary while it stays unchanged, so the entries written
            // are the ones measured.
            foreach (KeyValuePair<string, int> missionRagePair in missionRages) {
                offset = MessageCore.BuildASCIIString(missionRagePair.Key, data, offset);
                Buffer.BlockCopy(new int[] { missionRagePair.Value }, 0, data, offset, 4);
                offset += 4;
            }

            return MessageCore.Instance.BuildWithCode(typeof(UpdateMissionRages), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            Dictionary<string, int> missionRages = new Dictionary<string, int>();
            int missionAmount = BitConverter.ToInt32(data, offset); offset += 4;
            for(int i = 0; i < missionAmount; i++) {
                string missionID = MessageCore.UnpackASCIIString(data, ref offset);
                int missionRage = BitConverter.ToInt32(data, offset); offset += 4;
                // Dictionary.Add throws ArgumentException if the payload repeats a mission ID.
                missionRages.Add(missionID, missionRage);
            }
            return new object[] { missionRages };
        }
    }
}
