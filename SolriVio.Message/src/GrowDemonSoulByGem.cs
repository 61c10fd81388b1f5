/*
 * Sends an empty payload under this class's Type; Unpack ignores the data and returns an empty
 * array.
 */
namespace SolriVio.Message
{
    public static class GrowDemonSoulByGem
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(GrowDemonSoulByGem), new byte[0]);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }
}
