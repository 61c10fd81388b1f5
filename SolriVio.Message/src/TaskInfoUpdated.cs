/*
 * Encodes a task id and a completion flag as one integer followed by one bool byte, and reads them
 * back as { taskID, isCompleted }.
 */
using System;
namespace SolriVio.Message
{
    public static class TaskInfoUpdated
    {
        public static byte[] Build(int taskID, bool isCompleted)
        {
            // Five bytes: four for the Int32 id and one for the bool, which Unpack reads with
            // BitConverter.ToBoolean, treating any nonzero byte as true.
            int dataLength = 5;

            byte[] data = new byte[dataLength];
            int position = 0;

            Buffer.BlockCopy(new int[] { taskID }, 0, data, position, Message.MessageCore.kInt32Size); position += Message.MessageCore.kInt32Size;
            Buffer.BlockCopy(new bool[] { isCompleted }, 0, data, position, Message.MessageCore.kBoolSize); position += Message.MessageCore.kBoolSize;

            return Message.MessageCore.Instance.BuildWithCode(typeof(TaskInfoUpdated), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int taskID = BitConverter.ToInt32(data, position); position += Message.MessageCore.kInt32Size;
            bool isCompleted = BitConverter.ToBoolean(data, position); position += Message.MessageCore.kBoolSize;

            return new object[]{ taskID, isCompleted };
        }
    }
}
