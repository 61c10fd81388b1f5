/*
 * Carries only an equipment UID string. Build sizes the buffer to the string's encoded length and
 * writes it at offset 0, and Unpack reads the string back from offset 0.
 */
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class StrengthenEquipment
    {
        public static byte[] Build(string uid)
        {
            int length = MessageCore.GetASCIIStringBuildLength(uid);
            byte[] data = new byte[length];
            int index = 0;
            // The end index is ignored because the string fills the buffer exactly.
            MessageCore.BuildASCIIString(uid, data, index);

            return MessageCore.Instance.BuildWithCode(typeof(StrengthenEquipment), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            string uid = MessageCore.UnpackASCIIString(data, ref index);

            return new object[] { uid };
        }
    }
}
