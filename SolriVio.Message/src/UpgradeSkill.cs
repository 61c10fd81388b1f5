/*
 * Encodes and decodes two messages whose body is a single 4-byte skill id. Build copies the int's
 * bytes in the machine's byte order and passes them, with the class's type, to
 * MessageCore.Instance.BuildWithCode. Unpack reads the int back from offset 0 with the same byte
 * order and returns it boxed in a one-element array.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class UpgradeCharacterSkillSuccess
    {
        public static byte[] Build(int skillID)
        {
            int bytesCount = 4;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            Buffer.BlockCopy(new int[] { skillID }, 0, buildBytes, offset, 4);
            return MessageCore.Instance.BuildWithCode(typeof(UpgradeCharacterSkillSuccess), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            // Data shorter than 4 bytes makes BitConverter.ToInt32 throw, so no partial result is
            // returned.
            int skillID = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { skillID };
        }
    }

    public static class UpgradeSkill
    {
        public static byte[] Build(int skillId)
        {
            // Exactly one 4-byte skill id, with no prefix.
            int bytesCount = 1 * 4/*skillId*/;
            byte[] buildBytes = new byte[bytesCount];
            Buffer.BlockCopy(new int[] { skillId }, 0, buildBytes, 0, 4);
            return MessageCore.Instance.BuildWithCode(typeof(UpgradeSkill), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            int skillId = BitConverter.ToInt32(data, offset);
            offset += 4;

            return new object[] { skillId };
        }
    }
}
