/*
 * Encodes a pet skill upgrade as the pet UID string followed by a 4-byte skill id. Build sizes the
 * buffer as the string's encoded length plus 4. Unpack reads the id from where the string ended.
 */
using System;

namespace SolriVio.Message
{
    public static class UpgradePetSkill
    {
        public static byte[] Build(string petUID, int skillId)
        {
            int length = MessageCore.GetASCIIStringBuildLength(petUID) + 4;	//PetUID + skillId
            byte[] data = new byte[length];
            int index = 0;
            // The index returned for the string positions the skill id, so the id always fills the
            // last 4 bytes.
            index = MessageCore.BuildASCIIString(petUID, data, index);
            System.Buffer.BlockCopy(new int[] { skillId }, 0, data, index, 4);
            index += 4;

            return MessageCore.Instance.BuildWithCode(typeof(UpgradePetSkill), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int index = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref index);
            int skillId = BitConverter.ToInt32(data, index);
            index += 4;

            return new object[] { petUID, skillId };
        }
    }
}
