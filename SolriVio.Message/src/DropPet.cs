/*
 * Carries a single pet UID string as the whole payload. Build sizes the buffer to the string's
 * encoded length and writes it from offset 0; Unpack reads the string back from offset 0 and
 * returns it alone.
 */
namespace SolriVio.Message
{
    /// <summary>
    /// 丢弃宠物消息
    /// </summary>
    public static class DropPet
    {
        public static byte[] Build(string petUID)
        {
            int length = MessageCore.GetASCIIStringBuildLength(petUID);
            byte[] data = new byte[length];
            int index = 0;

            // The returned end index is unused, because the string fills the buffer exactly.
            MessageCore.BuildASCIIString(petUID, data, index);

            return MessageCore.Instance.BuildWithCode(typeof(DropPet), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref index);

            return new object[] { petUID };
        }
    }
}
