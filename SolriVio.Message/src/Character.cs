/*
 * Serializes and parses the payloads of the character, trial and arena messages. Each static class
 * pairs a Build method with an Unpack method. Build sizes a byte array exactly and fills it field
 * by field with Buffer.BlockCopy and the MessageCore string and value helpers. It then passes the
 * array to MessageCore.Instance.BuildWithCode along with its own type. Unpack walks the same
 * layout with a running offset and returns the fields as an object array in write order. Nothing
 * in a payload marks where a field starts, so Build and Unpack of one class must keep the same
 * field order and widths. BlockCopy and BitConverter both use the machine's native byte order.
 */
using SolriVio.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolriVio.Message
{
    #region IO

    /// <summary>
    /// 广播移动信息
    /// </summary>
    public static class BroadcastTransform
    {
        /// <summary>
        /// Writes the seven floats first, at offsets 0 to 27, and appends the UID after them.
        /// Unpack can then read the floats at fixed offsets and treat anything past byte 28 as the
        /// UID. The buffer is 28 bytes plus whatever GetASCIIStringBuildLength reports for the UID.
        /// </summary>
        public static byte[] Build(string UID, float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float rotW)
        {
            int dataSize = 28;
            byte[] data = new byte[MessageCore.GetASCIIStringBuildLength(UID) + dataSize];
            // Buffer.BlockCopy counts in bytes, so seven 4-byte floats fill exactly dataSize. The
            // order is position x, y, z, then rotation x, y, z, w.
            Buffer.BlockCopy(new float[] { posX, posY, posZ, rotX, rotY, rotZ, rotW }, 0, data, 0, dataSize);
            // Writes the UID right after the floats. The returned offset is not kept because the
            // string ends the payload.
            MessageCore.BuildASCIIString(UID, data, dataSize);
            return MessageCore.Instance.BuildWithCode(typeof(BroadcastTransform), data);
        }

        /// <summary>
        /// Variant without a UID. The payload is exactly 28 bytes, so Unpack sees no string and
        /// returns only the seven floats.
        /// </summary>
        public static byte[] Build(float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float rotW)
        {
            byte[] data = new byte[28];
            Buffer.BlockCopy(new float[] { posX, posY, posZ, rotX, rotY, rotZ, rotW }, 0, data, 0, 28);
            return MessageCore.Instance.BuildWithCode(typeof(BroadcastTransform), data);
        }

        /// <summary>
        /// Returns seven floats, plus the UID as an eighth element when the payload is longer than
        /// 28 bytes. Callers must check the array length to know which Build produced it.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            int addr = 0;
            List<object> objs = new List<object>();
            for (int i = 0; i < 7; i++)
            {
                objs.Add(BitConverter.ToSingle(data, addr));
                addr += 4;
            }
            // After the loop addr is 7 × 4 = 28. A payload of exactly 28 bytes came from the
            // UID-less Build, and anything longer carries the string starting at offset 28.
            if (data.Length > 28)
            {
                objs.Add(MessageCore.UnpackASCIIString(data, ref addr));
            }
            return objs.ToArray();
        }
    }

    public static class BroadcastSurface
    {
        /// <summary>
        /// Unlike BroadcastTransform, the UID comes first here. The 4-byte surface follows at the
        /// offset that BuildASCIIString returns, and Unpack reads the fields back in that order.
        /// </summary>
        public static byte[] Build(string UID, uint surface)
        {
            int dataIndex = 0;
            byte[] data = new byte[MessageCore.GetASCIIStringBuildLength(UID) + 4];
            dataIndex = MessageCore.BuildASCIIString(UID, data, dataIndex);
            Buffer.BlockCopy(new uint[] { surface }, 0, data, dataIndex, 4);
            return MessageCore.Instance.BuildWithCode(typeof(BroadcastSurface), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int addr = 0;
            string UID = MessageCore.UnpackASCIIString(data, ref addr);
            // UnpackASCIIString has moved addr past the string, so the uint is read directly after
            // it.
            uint surface = BitConverter.ToUInt32(data, addr);
            return new object[] { UID, surface };
        }
    }

    public static class CharacterUIDInfo
    {
        /// <summary>
        /// The payload is only the encoded UID. The buffer is sized by GetASCIIStringBuildLength,
        /// so the string fills it exactly.
        /// </summary>
        public static byte[] Build(string UID)
        {
            int bufferSize = MessageCore.GetASCIIStringBuildLength(UID);
            byte[] data = new byte[bufferSize];
            int addr = 0;
            addr = MessageCore.BuildASCIIString(UID, data, addr);
            return MessageCore.Instance.BuildWithCode(typeof(CharacterUIDInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int addr = 0;
            string UID = MessageCore.UnpackASCIIString(data, ref addr);
            return new object[] { UID };
        }
    }

    /// <summary>
    /// Key/value record. Each entry is one key byte from VariableCode.Encode followed by a value in
    /// MessageCore's value encoding. There is no entry count and no terminator, so the payload
    /// length alone bounds the entries.
    /// </summary>
    public static class CharacterInfo
    {
        /// <summary>
        /// Arguments alternate name, value, name, value, and a name that is not a string throws.
        /// The first pass checks value types and sums sizes, one key byte plus
        /// GetValueObjectBuildLength per value, so the second pass writes into an exactly sized
        /// buffer. Dictionary.Add throws if two names encode to the same key byte.
        /// </summary>
        public static byte[] Build(params object[] infos)
        {
            int bufferSize = 0;
            Dictionary<byte, object> items = new Dictionary<byte, object>();
            for (int i = 0; i < infos.Length; i += 2)
            {
                if ((infos[i] as string) == null)
                {
                    throw new Exception(string.Format("Invalid key type {0} when build {1}.", infos[i].GetType().ToString(), "CharacterInfo"));
                }
                byte key = VariableCode.Encode(infos[i] as string);
                object value = infos[i + 1];
                // A List<int> becomes int[] so that it passes the type check below and is written
                // as an array. Unpack therefore hands it back as whatever UnpackValueObject
                // produces for an int[], not as a list.
                if (value is List<int>)
                {
                    value = (value as List<int>).ToArray();
                }
                // Only these scalar and array types are accepted. Anything else, for example long,
                // double or a list other than List<int>, throws before any bytes are written.
                if (!(value is bool) && !(value is byte) && !(value is short) && !(value is ushort) && !(value is int) && !(value is uint) && !(value is float) && !(value is string)
                    && !(value is byte[]) && !(value is short[]) && !(value is ushort[]) && !(value is int[]) && !(value is uint[]) && !(value is float[]) && !(value is string[]))
                {
                    throw new Exception(string.Format("Invalid {1} value type {0} for {2}", value.GetType().ToString(), "CharacterInfo", key));
                }
                bufferSize++;
                bufferSize += MessageCore.GetValueObjectBuildLength(value);
                items.Add(key, value);
            }
            byte[] data = new byte[bufferSize];
            int dataIndex = 0;
            // Entries are written in the dictionary's enumeration order, which need not match
            // argument order. Unpack stores entries by name, so the decoded result does not depend
            // on that order.
            foreach (KeyValuePair<byte, object> pair in items)
            {
                Buffer.BlockCopy(new byte[] { pair.Key }, 0, data, dataIndex, 1);
                dataIndex += 1;
                dataIndex = MessageCore.BuildValueObject(pair.Value, data, dataIndex);
            }
            return MessageCore.Instance.BuildWithCode(typeof(CharacterInfo), data);
        }

        /// <summary>
        /// Reads a key byte and then a value, repeatedly, until the offset reaches the end. This
        /// relies on UnpackValueObject advancing addr by exactly the bytes Build wrote. The result
        /// is a single element: a dictionary from VariableCode.Decode names to values. A repeated
        /// key byte in the payload makes Add throw.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            int addr = 0;
            Dictionary<string, object> result = new Dictionary<string, object>();
            while (addr < data.Length)
            {
                byte key = data[addr];
                addr++;
                object value = MessageCore.UnpackValueObject(data, ref addr);
                result.Add(VariableCode.Decode(key), value);
            }
            return new object[] { result };
        }
    }

    /// <summary>
    /// Carries no payload: Build sends a zero-length array and Unpack ignores its input and returns
    /// an empty array. Only the message type distinguishes it.
    /// </summary>
    public static class CharacterInfoEnd
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(CharacterInfoEnd), new byte[0]);
        }
        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    public static class CharacterLevelChanged
    {
        /// <summary>
        /// The payload is the level as a 4-byte int at offset 0, which Unpack reads back with
        /// BitConverter.ToInt32.
        /// </summary>
        public static byte[] Build(int newLevel)
        {
            int dataSize = 4;
            byte[] data = new byte[dataSize];
            int addr = 0;
            Buffer.BlockCopy(new int[] { newLevel }, 0, data, addr, 4);
            return MessageCore.Instance.BuildWithCode(typeof(CharacterLevelChanged), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int addr = 0;
            int newLevel = BitConverter.ToInt32(data, addr);
            return new object[] { newLevel };
        }
    }

    public static class CharacterStarLevelChanged
    {
        /// <summary>
        /// Same 4-byte int layout as CharacterLevelChanged, holding the star level.
        /// </summary>
        public static byte[] Build(int newStarLevel)
        {
            int dataSize = 4;
            byte[] data = new byte[dataSize];
            int addr = 0;
            Buffer.BlockCopy(new int[] { newStarLevel }, 0, data, addr, 4);
            return MessageCore.Instance.BuildWithCode(typeof(CharacterStarLevelChanged), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int addr = 0;
            int newStarLevel = BitConverter.ToInt32(data, addr);
            return new object[] { newStarLevel };
        }
    }

    #endregion

    #region 试炼

    /// <summary>
    /// 需要重置正在挑战的目标
    /// </summary>
    public static class ShouldRefreshChallengeOpponents
    {
        /// <summary>
        /// Zero-length payload; Unpack returns an empty array.
        /// </summary>
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ShouldRefreshChallengeOpponents), data);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    public static class ResetChallengeOpponents
    {
        /// <summary>
        /// Zero-length payload; Unpack returns an empty array.
        /// </summary>
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ResetChallengeOpponents), data);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    public static class ChallengeOpponentInfo
    {
        /// <summary>
        /// Layout: characterIndex byte, UID, role byte, 2-byte name length, UTF-8 name bytes, level
        /// byte, 4-byte force, 4-byte surface. characterIndex, role and level are cast to byte, so
        /// only 0 to 255 round-trip; 300 comes back as 44.
        /// </summary>
        public static byte[] Build(int characterIndex, string UID, int role, string name, int level, int force, uint surface)
        {
            // The name is measured in UTF-8 bytes, not chars, because the length prefix and the
            // buffer size must match what GetBytes writes.
            int len = System.Text.Encoding.UTF8.GetByteCount(name);
            int dataSize = MessageCore.GetASCIIStringBuildLength(UID);
            // Room for the three single-byte fields: characterIndex, role and level.
            dataSize += 3;
            // Room for the name: a 2-byte length prefix plus its bytes. For a 3-byte name and a
            // UID build length of L, the total is L + 3 + 5 + 4 + 4 = L + 16.
            dataSize += 2 + len;
            dataSize += 4;
            dataSize += 4;
            byte[] data = new byte[dataSize];
            int dataIndex = 0;
            Buffer.BlockCopy(new byte[] { (byte)characterIndex }, 0, data, dataIndex, 1);
            dataIndex++;
            dataIndex = MessageCore.BuildASCIIString(UID, data, dataIndex);
            Buffer.BlockCopy(new byte[] { (byte)role }, 0, data, dataIndex, 1);
            dataIndex++;
            Buffer.BlockCopy(new short[] { (short)len }, 0, data, dataIndex, 2);
            dataIndex += 2;
            // GetBytes takes a char count (name.Length) but writes len bytes, which is why
            // dataIndex then advances by len.
            System.Text.Encoding.UTF8.GetBytes(name, 0, name.Length, data, dataIndex);
            dataIndex += len;
            Buffer.BlockCopy(new byte[] { (byte)level }, 0, data, dataIndex, 1);
            dataIndex++;
            Buffer.BlockCopy(new int[] { force }, 0, data, dataIndex, 4);
            dataIndex += 4;
            Buffer.BlockCopy(new uint[] { surface }, 0, data, dataIndex, 4);
            return MessageCore.Instance.BuildWithCode(typeof(ChallengeOpponentInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int dataIndex = 0;
            int characterIndex = data[dataIndex];
            dataIndex += 1;
            string UID = MessageCore.UnpackASCIIString(data, ref dataIndex);
            int role = data[dataIndex];
            dataIndex += 1;
            // The length prefix says how many bytes to decode as UTF-8 before the level byte.
            short len = BitConverter.ToInt16(data, dataIndex);
            dataIndex += 2;
            string name = System.Text.Encoding.UTF8.GetString(data, dataIndex, len);
            dataIndex += len;
            int level = data[dataIndex];
            dataIndex += 1;
            int force = BitConverter.ToInt32(data, dataIndex);
            dataIndex += 4;
            uint surface = BitConverter.ToUInt32(data, dataIndex);
            return new object[] { characterIndex, UID, role, name, level, force, surface };
        }
    }

    public static class ChallengeOpponentUIDInfo
    {
        /// <summary>
        /// The payload is the index byte followed by the UID, which is why 1 is added to the
        /// string's build length.
        /// </summary>
        public static byte[] Build(int characterIndex, string UID)
        {
            int dataSize = MessageCore.GetASCIIStringBuildLength(UID);
            dataSize += 1;
            byte[] data = new byte[dataSize];
            int dataIndex = 0;
            Buffer.BlockCopy(new byte[] { (byte)characterIndex }, 0, data, dataIndex, 1);
            dataIndex += 1;
            dataIndex = MessageCore.BuildASCIIString(UID, data, dataIndex);
            return MessageCore.Instance.BuildWithCode(typeof(ChallengeOpponentUIDInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int dataIndex = 0;
            int characterIndex = data[dataIndex];
            dataIndex += 1;
            string UID = MessageCore.UnpackASCIIString(data, ref dataIndex);
            return new object[] { characterIndex, UID };
        }
    }

    public static class ChallengeSucceeded
    {
        /// <summary>
        /// The payload is only the opponent's UID, written at offset 0.
        /// </summary>
        public static byte[] Build(string opponentUID)
        {
            int dataSize = MessageCore.GetASCIIStringBuildLength(opponentUID);
            byte[] data = new byte[dataSize];
            MessageCore.BuildASCIIString(opponentUID, data, 0);
            return MessageCore.Instance.BuildWithCode(typeof(ChallengeSucceeded), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int dataIndex = 0;
            string opponentUID = MessageCore.UnpackASCIIString(data, ref dataIndex);
            return new object[] { opponentUID };
        }
    }

    public static class ChallengeReward
    {
        /// <summary>
        /// The payload is the amount as a 4-byte int.
        /// </summary>
        public static byte[] Build(int amount)
        {
            byte[] data = new byte[4];
            Buffer.BlockCopy(new int[] { amount }, 0, data, 0, 4);
            return MessageCore.Instance.BuildWithCode(typeof(ChallengeReward), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int dataIndex = 0;
            int amount = BitConverter.ToInt32(data, dataIndex);
            dataIndex += 4;
            return new object[] { amount };
        }
    }

    #endregion

    #region 竞技场

    /// <summary>
    /// 竞技场守卫数据
    /// </summary>
    public static class ArenaGuardInfo
    {
        /// <summary>
        /// The payload is three 4-byte ints (monsterID, level, force) copied in a single 12-byte
        /// BlockCopy. Unpack reads them back at offsets 0, 4 and 8.
        /// </summary>
        public static byte[] Build(int monsterID, int level, int force)
        {
            int dataSize = 3 * 4;
            byte[] data = new byte[dataSize];
            int dataIndex = 0;
            Buffer.BlockCopy(new int[] { monsterID, level, force }, 0, data, dataIndex, 12);
            return MessageCore.Instance.BuildWithCode(typeof(ArenaGuardInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int dataIndex = 0;
            int monsterID = BitConverter.ToInt32(data, dataIndex);
            dataIndex += 4;
            int level = BitConverter.ToInt32(data, dataIndex);
            dataIndex += 4;
            int force = BitConverter.ToInt32(data, dataIndex);
            return new object[] { monsterID, level, force };
        }
    }

    public static class ResetArenaOpponents
    {
        /// <summary>
        /// Zero-length payload; Unpack returns an empty array.
        /// </summary>
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ResetArenaOpponents), data);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }
    #endregion
}
