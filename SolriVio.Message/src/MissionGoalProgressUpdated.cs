/*
 * Encodes a mission id and a map from goal name to progress value. The layout is the mission, an
 * entry count, and then, for each entry, an ASCII string in MessageCore's format followed by an
 * integer. A first pass computes the length with the same helpers the write pass uses, so the
 * sizes agree. Unpack uses the count to know how many name-value pairs to read.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
    public static class MissionGoalProgressUpdated
    {
        public static byte[] Build(int mission, Dictionary<string, int> goalProgress)
        {
            // Captured before writing and stored as the count prefix; Unpack's loop runs exactly
            // that many times.
            int progressCount = goalProgress.Count;
            int dataLength = 0;

            dataLength += Message.MessageCore.kInt32Size;
            dataLength += Message.MessageCore.kInt32Size; // {The count bits of goalProgress variable in bytes}.

            foreach (KeyValuePair<string, int> progress in goalProgress)
            {
                dataLength += Message.MessageCore.GetASCIIStringBuildLength(progress.Key);
                dataLength += Message.MessageCore.kInt32Size; // int
            }

            byte[] data = new byte[dataLength];
            int position = 0;

            Buffer.BlockCopy(new int[1] { mission }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            Buffer.BlockCopy(new int[1] { progressCount }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            // Both passes enumerate the same unchanged dictionary, so the sizes summed above line
            // up with the strings written here.
            foreach (KeyValuePair<string, int> progress in goalProgress)
            {
                position = Message.MessageCore.BuildASCIIString(progress.Key, data, position);
                Buffer.BlockCopy(new int[1] { progress.Value }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            }

            return Message.MessageCore.Instance.BuildWithCode(typeof(MissionGoalProgressUpdated), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;

            int mission = BitConverter.ToInt32(data, 0); position += Message.MessageCore.kInt32Size;
            Dictionary<string, int> goalProgress = new Dictionary<string, int>();
            int progressCount = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;
            for (int i = 0; i < progressCount; ++i)
            {
                string progress = Message.MessageCore.UnpackASCIIString(data, ref position);
                int value = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;
                // Dictionary.Add throws if the payload repeats a goal name.
                goalProgress.Add(progress, value);
            }
            return new object[]{ mission, goalProgress };
        }
    }
}
