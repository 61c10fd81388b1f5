/*
 * Encodes and decodes the payloads of four messages about characters and towns: a character
 * appearing, a character disappearing, entering a town and leaving it. Each Build except
 * LeaveCityTown's sizes a byte array for its fields, writes them in a fixed order while carrying
 * an offset forward, and passes the array with its own class's type to
 * MessageCore.Instance.BuildWithCode. The matching Unpack reads the same fields in the same order,
 * starting at index zero, and returns them boxed in an object array in Build's parameter order.
 * LeaveCityTown sends an empty payload and decodes to an empty array.
 */
using System;

namespace SolriVio.Message
{
    public static class CharacterAppear
    {
        public static byte[] Build(string UID, string name, uint surface, uint honorLv, float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float rotW)
        {
            // ASCII UID, UTF-8 name, two 4-byte uints, then seven 4-byte floats: position xyz and
            // rotation xyzw.
            int bytesCount = MessageCore.GetASCIIStringBuildLength(UID) + MessageCore.GetUTF8StringBuildLength(name) + 4 + 4 + (4 * 7);
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            // BuildASCIIString returns the offset just past the string it wrote, so the name is
            // written exactly where the UID ends.
            offset = MessageCore.BuildASCIIString(UID, buildBytes, offset);
            offset = MessageCore.BuildUTF8String(name, buildBytes, offset);
            // BlockCopy copies the uint in the machine's byte order, which BitConverter.ToUInt32
            // in Unpack reads back the same way on a machine of the same endianness.
            Buffer.BlockCopy(new uint[] { surface }, 0, buildBytes, offset, 4);
            offset += 4;
            Buffer.BlockCopy(new uint[] { honorLv }, 0, buildBytes, offset, 4);
            offset += 4;
            // The seven floats must match Unpack's read order: pos x,y,z, then rot x,y,z,w.
            Buffer.BlockCopy(new float[] { posX, posY, posZ, rotX, rotY, rotZ, rotW }, 0, buildBytes, offset, 4 * 7);

            return MessageCore.Instance.BuildWithCode(typeof(CharacterAppear), buildBytes);
        }

        /// <summary>
        /// If the payload is shorter than the fields, BitConverter throws instead of returning
        /// partial values.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            // The ref offset is advanced past each string, so the two uint reads start right after
            // the name.
            string UID = MessageCore.UnpackASCIIString(data, ref offset);
            string name = MessageCore.UnpackUTF8String(data, ref offset);
            uint surface = BitConverter.ToUInt32(data, offset);
            offset += 4;
            uint honorLv = BitConverter.ToUInt32(data, offset);
            offset += 4;
            float posX = BitConverter.ToSingle(data, offset);
            offset += 4;
            float posY = BitConverter.ToSingle(data, offset);
            offset += 4;
            float posZ = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotX = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotY = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotZ = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotW = BitConverter.ToSingle(data, offset);
            offset += 4;

            // The values stay boxed as string, uint and float, so callers must unbox each by
            // position with its exact type; for example, element 2 must be cast to uint, not int.
            return new object[] { UID, name, surface, honorLv, posX, posY, posZ, rotX, rotY, rotZ, rotW };
        }
    }

    public static class CharacterDisappear
    {
        public static byte[] Build(string UID, string name)
        {
            // UID as ASCII but name as UTF-8, so non-ASCII names survive; both decode in the same
            // order.
            int bytesCount = MessageCore.GetASCIIStringBuildLength(UID) +
                MessageCore.GetUTF8StringBuildLength(name);

            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            offset = MessageCore.BuildASCIIString(UID, buildBytes, offset);
            offset = MessageCore.BuildUTF8String(name, buildBytes, offset);

            return MessageCore.Instance.BuildWithCode(typeof(CharacterDisappear), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            string UID = MessageCore.UnpackASCIIString(data, ref offset);
            string name = MessageCore.UnpackUTF8String(data, ref offset);

            return new object[] { UID, name };
        }
    }

    public static class EnterCityTown
    {
        public static byte[] Build(int cityTownID, float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float rotW)
        {
            // 4-byte town id plus seven floats, 32 bytes in total.
            int bytesCount = 4 + (4 * 7);
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            // The town id occupies bytes 0 to 3, and the floats fill bytes 4 to 31.
            Buffer.BlockCopy(new int[] { cityTownID }, 0, buildBytes, offset, 4);
            offset += 4;
            Buffer.BlockCopy(new float[] { posX, posY, posZ, rotX, rotY, rotZ, rotW }, 0, buildBytes, offset, 4 * 7);

            return MessageCore.Instance.BuildWithCode(typeof(EnterCityTown), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            // The id is read before offset moves, so the -1 check costs no further reads.
            int cityTownID = BitConverter.ToInt32(data, offset);
            // An id of -1 short-circuits: the position comes back as zero and the rotation as
            // identity (w = 1), and the floats in the packet are ignored.
            if (cityTownID == -1) return new object[] { cityTownID, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f };

            // Offset moves only after the -1 check, because the early return needs nothing past
            // the id.
            offset += 4;
            float posX = BitConverter.ToSingle(data, offset);
            offset += 4;
            float posY = BitConverter.ToSingle(data, offset);
            offset += 4;
            float posZ = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotX = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotY = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotZ = BitConverter.ToSingle(data, offset);
            offset += 4;
            float rotW = BitConverter.ToSingle(data, offset);
            offset += 4;

            return new object[] { cityTownID, posX, posY, posZ, rotX, rotY, rotZ, rotW };
        }
    }

    public static class LeaveCityTown
    {
        public static byte[] Build()
        {
            // Empty payload; no town id is sent.
            return MessageCore.Instance.BuildWithCode(typeof(LeaveCityTown), new byte[0]);
        }

        /// <summary>
        /// The data argument is never read, so any payload, whatever its length, decodes to an
        /// empty array.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }
}
