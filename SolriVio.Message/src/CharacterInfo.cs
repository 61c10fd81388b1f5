/*
 * Serializes the character login handshake messages into byte payloads and back. Each static class
 * pairs a Build with an Unpack. Build sizes an exact buffer, writes fields in a fixed order and
 * hands the buffer with its own class type to MessageCore.Instance.BuildWithCode. Unpack reads the
 * same fields from offset 0 and returns them boxed in an object array. The player name is written
 * as UTF-8 with a 2-byte length prefix; the other strings go through MessageCore's ASCII helpers.
 * Integers are written with BitConverter or Buffer.BlockCopy, which both use the machine's native
 * byte order.
 */
using System;
using System.Text;
using SolriVio.Base;

namespace SolriVio.Message
{
    /// <summary>
    /// 创建或角色（账户第一次使用时）
    /// </summary>
    public static class CreateAndLogin
    {
        public static byte[] Build(string account, string name, string ip,
            string mac, string platform, string osVersion, int role)
        {
            // This counts encoded bytes, not characters. A name of two Chinese characters is 6
            // UTF-8 bytes, so count is 6 and the name field takes 2 + 6 = 8 bytes.
            int count = Encoding.UTF8.GetByteCount(name);
            // The buffer is sized exactly from these totals. Each GetASCIIStringBuildLength call
            // must match what the BuildASCIIString call for the same string writes below, or later
            // fields land in the wrong place.
            int bytesCount = MessageCore.GetASCIIStringBuildLength(account)
                   + MessageCore.GetASCIIStringBuildLength(ip)
                   + MessageCore.GetASCIIStringBuildLength(mac)
                   + MessageCore.GetASCIIStringBuildLength(platform)
                   + MessageCore.GetASCIIStringBuildLength(osVersion);
            // 玩家名字长度
            bytesCount += 2;
            // 玩家名字
            bytesCount += count;
            // 角色
            bytesCount += 4;

            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            // 写入字符串
            offset = MessageCore.BuildASCIIString(account, buildBytes, offset);
            // Each BuildASCIIString call returns the offset just past what it wrote. The strings
            // must therefore stay in this order, which Unpack reads back in the same sequence.
            offset = MessageCore.BuildASCIIString(ip, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(mac, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(platform, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(osVersion, buildBytes, offset);

            // name
            Buffer.BlockCopy(BitConverter.GetBytes((short)count), 0, buildBytes, offset, 2);
            offset += 2;
            // This writes exactly count bytes, because count was measured from the same string
            // with the same encoding above.
            Encoding.UTF8.GetBytes(name, 0, name.Length, buildBytes, offset);
            offset += count;

            // 写入角色
            Buffer.BlockCopy(BitConverter.GetBytes(role), 0, buildBytes, offset, 4);

            // The payload is handed over together with this class's type, the same pattern every
            // message in this file follows.
            return MessageCore.Instance.BuildWithCode(typeof(CreateAndLogin), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            string account = MessageCore.UnpackASCIIString(data, ref offset);
            string ip = MessageCore.UnpackASCIIString(data, ref offset);
            string mac = MessageCore.UnpackASCIIString(data, ref offset);
            string platform = MessageCore.UnpackASCIIString(data, ref offset);
            string osVersion = MessageCore.UnpackASCIIString(data, ref offset);
            short size = BitConverter.ToInt16(data, offset);
            offset += 2;
            // Reads size bytes as UTF-8, mirroring the 2-byte prefix that Build wrote.
            string name = Encoding.UTF8.GetString(data, offset, size);
            offset += size;
            int role = BitConverter.ToInt32(data, offset);

            // The array puts name second, ahead of ip, which differs from the order of fields in
            // the payload. Consumers must index by this array order, not by the wire order.
            return new object[] { account, name, ip, mac, platform, osVersion, role };
        }
    }

    /// <summary>
    /// 角色登录
    /// </summary>
    public static class LoginCharacter
    {
        public static byte[] Build(string account, string ip, string mac, string platform, string osVersion)
        {
            int bytesCount = MessageCore.GetASCIIStringBuildLength(account)
                + MessageCore.GetASCIIStringBuildLength(ip)
                + MessageCore.GetASCIIStringBuildLength(mac)
                + MessageCore.GetASCIIStringBuildLength(platform)
                + MessageCore.GetASCIIStringBuildLength(osVersion);

            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            // 写入字符串
            offset = MessageCore.BuildASCIIString(account, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(ip, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(mac, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(platform, buildBytes, offset);
            offset = MessageCore.BuildASCIIString(osVersion, buildBytes, offset);

            // The payload holds only the five ASCII strings, with the same layout as the first
            // part of CreateAndLogin.
            return MessageCore.Instance.BuildWithCode(typeof(LoginCharacter), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            string account = MessageCore.UnpackASCIIString(data, ref offset);
            string ip = MessageCore.UnpackASCIIString(data, ref offset);
            string mac = MessageCore.UnpackASCIIString(data, ref offset);
            string platform = MessageCore.UnpackASCIIString(data, ref offset);
            string osVersion = MessageCore.UnpackASCIIString(data, ref offset);

            return new object[] { account, ip, mac, platform, osVersion };
        }
    }

    /// <summary>
    /// 角色登录结果
    /// </summary>
    public static class LoginCharacterResult
    {
        public static byte[] Build(LoginErrorCode result)
        {
            int bytesCount = 4;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            // Copies the enum's int value as 4 native-order bytes. Unpack casts that int back to
            // LoginErrorCode, so a value outside the enum's named members comes back unchanged.
            Buffer.BlockCopy(new int[]{(int)result }, 0, buildBytes, offset, 4);

            return MessageCore.Instance.BuildWithCode(typeof(LoginCharacterResult), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            LoginErrorCode result = (LoginErrorCode)BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { result };
        }
    }

    public static class ClientReady
    {
        public static byte[] Build()
        {
            // The payload is empty, so Unpack has nothing to read and returns an empty array.
            return MessageCore.Instance.BuildWithCode(typeof(ClientReady), new byte[0]);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }
}
