/*
 * Carries one story task id as a 4-byte integer. Build copies it with Buffer.BlockCopy in the
 * host's byte order and wraps it through BuildWithCode. Unpack reads it back from offset 0 with
 * BitConverter.
 */
using System;
namespace SolriVio.Message
{
    public static class ActivateStoryTask
    {
        public static byte[] Build(int storyTaskID)
        {
            int dataLength = 4;

            byte[] data = new byte[dataLength];

            Buffer.BlockCopy(new int[1] { storyTaskID }, 0, data, 0, Message.MessageCore.kInt32Size);

            return Message.MessageCore.Instance.BuildWithCode(typeof(ActivateStoryTask), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            int storyTaskID = BitConverter.ToInt32(data, 0); position += Message.MessageCore.kInt32Size;
            return new object[] { storyTaskID };
        }
    }
}
