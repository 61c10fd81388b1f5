/*
 * Builds a message with a zero-length payload under this class's Type; Unpack returns an empty
 * array whatever data it gets.
 */
namespace SolriVio.Message
{
    public static class ResetEliteMissionChallengeRecords
    {
        public static byte[] Build()
        {
            byte[] data = new byte[0];

            return Message.MessageCore.Instance.BuildWithCode(typeof(ResetEliteMissionChallengeRecords), data);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }
}
