/*
 * Encodes pet-equipment messages: gaining or removing an equipment ID, changing a level, and three
 * requests that each carry a pet UID plus an equipment uid. Build computes the exact payload size
 * and writes the pet UID first through MessageCore's ASCII helpers. It then writes any single-byte
 * or 4-byte fields and passes the bytes with the class type to BuildWithCode. Unpack walks the
 * same layout from offset 0, letting UnpackASCIIString advance the shared offset before it reads
 * the fixed-size fields. In both the ID and level messages, the equipment type travels as a single
 * byte.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
    /// <summary>
    /// 获得或移除宠物装备时发送
    /// </summary>
    public static class PetEquipmentIDInfo
    {
        public static byte[] Build(string petUID,int equipmentType,int id)
        {
            int bytesCount = 0;
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            // After the pet UID come one byte for the equipment type and four bytes for the ID.
            bytesCount += 1;
            bytesCount += 4;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            // The cast keeps only the low 8 bits, so equipment types above 255 wrap (256 is sent
            // as 0).
            Buffer.BlockCopy(new byte[] { (byte)equipmentType }, 0, buildBytes, offset, 1);
            offset += 1;
            // The offset is not advanced after the ID because the ID is the last field.
            Buffer.BlockCopy(BitConverter.GetBytes(id), 0, buildBytes, offset, 4);

            return MessageCore.Instance.BuildWithCode(typeof(PetEquipmentIDInfo), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            // Reading a byte into an int yields a value from 0 to 255. A type that wrapped on the
            // way in comes back as the wrapped value, not the original.
            int equipmentType = data[offset];
            offset += 1;
            int id = BitConverter.ToInt32(data, offset);

            return new object[] { petUID, equipmentType, id };
        }
    }

    /// <summary>
    /// 改变宠物装备等级时发送
    /// </summary>
    public static class PetEquipmentLevelInfo
    {
        public static byte[] Build(string petUID, int equipmentType, int level)
        {
            int bytesCount = 0;
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            // Two single bytes follow the UID: the equipment type first, then the level.
            bytesCount += 2;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            // Both values are cut to their low 8 bits, so a level of 300 is sent as 44 and read
            // back as 44.
            Buffer.BlockCopy(new byte[] { (byte)equipmentType, (byte)level }, 0, buildBytes, offset, 2);

            return MessageCore.Instance.BuildWithCode(typeof(PetEquipmentLevelInfo), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            int equipmentType = data[offset];
            offset += 1;
            // The level is read right after the type byte, matching the order of the two-element
            // byte array in Build.
            int level = data[offset];
            offset += 1;

            return new object[] { petUID, equipmentType, level };
        }
    }

    /// <summary>
    /// 宠物装备强化
    /// </summary>
    public static class StrengthenPetEquipment
    {
        /// <summary>
        /// The payload is two ASCII strings back to back, the pet UID and then the equipment uid.
        /// The buffer is sized from the two length helpers so that it fits both exactly.
        /// </summary>
        public static byte[] Build(string petUID, string uid)
        {
            int bytesCount = 0;
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            bytesCount += MessageCore.GetASCIIStringBuildLength(uid);
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(uid, buildBytes, offset);

            return MessageCore.Instance.BuildWithCode(typeof(StrengthenPetEquipment), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            // UnpackASCIIString moves offset past the pet UID, so the second call starts at the
            // equipment uid.
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            string uid = MessageCore.UnpackASCIIString(data, ref offset);

            return new object[] { petUID, uid };
        }
    }

    /// <summary>
    /// 宠物装备一键强化
    /// </summary>
    public static class StrengthenPetEquipmentByOneKey
    {
        /// <summary>
        /// This payload matches StrengthenPetEquipment byte for byte; only the type handed to
        /// BuildWithCode tells them apart.
        /// </summary>
        public static byte[] Build(string petUID, string uid)
        {
            int bytesCount = 0;
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            bytesCount += MessageCore.GetASCIIStringBuildLength(uid);
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(uid, buildBytes, offset);

            return MessageCore.Instance.BuildWithCode(typeof(StrengthenPetEquipmentByOneKey), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            string uid = MessageCore.UnpackASCIIString(data, ref offset);

            return new object[] { petUID, uid };
        }
    }

    /// <summary>
    /// 宠物装备升质
    /// </summary>
    public static class UpgradePetEquipmentQuality
    {
        /// <summary>
        /// This uses the same two-string layout as the strengthen messages; only the message type
        /// differs.
        /// </summary>
        public static byte[] Build(string petUID, string uid)
        {
            int bytesCount = 0;
            bytesCount += MessageCore.GetASCIIStringBuildLength(petUID);
            bytesCount += MessageCore.GetASCIIStringBuildLength(uid);
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            offset = MessageCore.BuildASCIIString(petUID, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(uid, buildBytes, offset);

            return MessageCore.Instance.BuildWithCode(typeof(UpgradePetEquipmentQuality), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            string petUID = MessageCore.UnpackASCIIString(data, ref offset);
            string uid = MessageCore.UnpackASCIIString(data, ref offset);

            return new object[] { petUID, uid };
        }
    }
}
