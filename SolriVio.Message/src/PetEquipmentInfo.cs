/*
 * Builds and parses a pet equipment message with two variable-length UID strings and three fixed
 * fields. Build measures both strings up front to size the buffer exactly, then writes each field
 * at a running index. Unpack reads in the same sequence.
 */
using System;

namespace SolriVio.Message
{
    /// <summary>
    /// Layout: pet UID, 1-byte type, equipment UID, 4-byte id, 1-byte level; the type byte sits
    /// between the two variable-length strings.
    /// </summary>
    public static class PetEquipmentInfo
    {
        public static byte[] Build(string petUID, int equipmentType, string UID, int id, int level)
        {
            // Both strings' encoded sizes plus 6 fixed bytes give the buffer size; if each UID
            // encodes to 40 bytes, the payload is 86 bytes.
            int length = MessageCore.GetASCIIStringBuildLength(petUID) + MessageCore.GetASCIIStringBuildLength(UID);
            //EquipmentType, 1 byte
            length += 1;
            //ID, 4 byte
            length += 4;
            //Level, 1 byte
            length += 1;
            byte[] bytes = new byte[length];

            int index = 0;
            index = MessageCore.BuildASCIIString(petUID, bytes, index);
            System.Buffer.BlockCopy(new byte[] { (byte)equipmentType }, 0, bytes, index, 1);
            index += 1;
            // BuildASCIIString returns the index after the string, so the id lands right behind
            // the equipment UID.
            index = MessageCore.BuildASCIIString(UID, bytes, index);
            System.Buffer.BlockCopy(new int[] { id }, 0, bytes, index, 4);
            index += 4;
            System.Buffer.BlockCopy(new byte[] { (byte)level }, 0, bytes, index, 1);

            return MessageCore.Instance.BuildWithCode(typeof(PetEquipmentInfo), bytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref index);
            // This byte is read between the two strings because Build wrote it there; changing the
            // order on one side would misparse both UIDs.
            int equipmentType = data[index];
            index += 1;
            string UID = MessageCore.UnpackASCIIString(data, ref index);
            int id = BitConverter.ToInt32(data, index);
            index += 4;
            int level = data[index];
            return new object[] { petUID, equipmentType, UID, id, level };
        }
    }
}
