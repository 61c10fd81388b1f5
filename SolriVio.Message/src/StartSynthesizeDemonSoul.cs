/*
 * Sends an empty payload through BuildWithCode; Unpack ignores its argument and returns an empty
 * array.
 */
namespace SolriVio.Message
{
    public static class StartSynthesizeDemonSoul
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(StartSynthesizeDemonSoul), new byte[0]);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

}
