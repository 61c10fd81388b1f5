/*
 * Defines a message with an empty payload: Build passes zero bytes with its type to
 * MessageCore.Instance.BuildWithCode, and Unpack returns an empty array.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
    /// <summary>
    /// 升级高荣耀
    /// </summary>
    public static class UpgradeHonorLevel
    {
        public static byte[] Build()
        {
            byte[] buildBytes = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(UpgradeHonorLevel), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }
}
