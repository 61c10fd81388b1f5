/*
 * Serializes pet and divinity messages. Pet messages start with the pet UID, written by
 * MessageCore.BuildASCIIString and sized by GetASCIIStringBuildLength, and may be followed by
 * 4-byte skill ID and level fields. Divinity messages are either empty or hold a single 4-byte
 * int. Build writes into an exactly sized buffer and passes it with the class type to
 * MessageCore.Instance.BuildWithCode. Unpack reads the same fields from offset 0, letting
 * UnpackASCIIString advance the offset past the UID first.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
    /// <summary>
    /// 获得宠物通知
    /// </summary>
    public static class ObtainedPet
    {
        public static byte[] Build(string petUID)
        {
            int bytesCount = 0;
            // 计算字节数）
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            // 写入参数
            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);

            return MessageCore.Instance.BuildWithCode(typeof(ObtainedPet), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            // The pet UID is the whole payload, so this one read consumes everything Build wrote.
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);

            return new object[] { petUID };
        }
    }

    public static class PetSkillInfo
    {
        public static byte[] Build(string petUID, int skillId, int lv)
        {
            int bytesCount = 0;
            // 计算字节数
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            // Two ints follow the UID, the skill ID and then the level, taking 8 bytes in total.
            bytesCount += 2 * 4;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            // 写入参数
            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            // Both ints are copied in one BlockCopy from a two-element array, so skillId lands
            // before lv, which is the order Unpack reads them.
            Buffer.BlockCopy(new int[] { skillId, lv }, 0, buildBytes, offset, 8);
            offset += 8;
            return MessageCore.Instance.BuildWithCode(typeof(PetSkillInfo), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            // At this point offset points just past the UID, where Build placed skillId.
            int skillID = BitConverter.ToInt32(data, offset);
            offset += 4;
            int skillLv = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { petUID, skillID, skillLv };
        }
    }

    public static class PetInfoSendCompleted
    {
        public static byte[] Build(string petUID)
        {
            int bytesCount = 0;
            // 计算字节数）
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            // 写入参数
            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            // This has the same layout as ObtainedPet, just the pet UID; only the type passed to
            // BuildWithCode differs.
            return MessageCore.Instance.BuildWithCode(typeof(PetInfoSendCompleted), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            return new object[] { petUID };
        }
    }

    /// <summary>
    /// 宠物技能升级成功
    /// </summary>
    public static class UpgradePetSkillSuccess
    {
        public static byte[] Build(string petUID,int skillID)
        {
            int bytesCount = 0;
            // 计算字节数）
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            bytesCount += 4;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            // 写入参数
            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            // skillID is the last field, so the offset is not advanced after it.
            Buffer.BlockCopy(new int[] { skillID }, 0, buildBytes, offset, 4);
            return MessageCore.Instance.BuildWithCode(typeof(UpgradePetSkillSuccess), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            int skillID = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { petUID,skillID};
        }
    }

    public static class UpgradeDivinity
    {
        public static byte[] Build()
        {
            byte[] buildBytes = new byte[0];
            // There is no payload, and Unpack returns an empty array whatever data holds.
            return MessageCore.Instance.BuildWithCode(typeof(UpgradeDivinity), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }
    
    public static class DivinityInfo
    {
        public static byte[] Build(int divinity)
        {
            int bytesCount = 4;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            // divinity is the whole 4-byte payload, in native byte order.
            Buffer.BlockCopy(new int[] { divinity }, 0, buildBytes, offset, 4);
            return MessageCore.Instance.BuildWithCode(typeof(DivinityInfo), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int divinity = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { divinity };
        }
    }
}
