/*
 * Serialises values into byte buffers and back, and frames messages with a registered 2-byte type
 * code. Strings and arrays carry a length prefix made of 7-bit groups whose last byte has the high
 * bit set. Each value written by BuildValueObject starts with a type-mark byte that
 * UnpackValueObject reads to pick a decoder. Callers size buffers with the matching length method,
 * such as GetValueObjectBuildLength, then call the Build method, which returns the index after
 * what it wrote. The singleton's Init must run before RegisterMessage, BuildWithCode or
 * UnpackMessage, since it creates the type-code maps they use; BuildWithCode can also record
 * per-type send statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace SolriVio.Message
{
    public class MessageCore
    {
        /// <summary>
        /// Created once when the class is initialised. The constructor leaves the type-code maps
        /// null, so Init must be called on this instance before messages are registered, built or
        /// unpacked.
        /// </summary>
        protected static MessageCore _instance = new MessageCore();
        public static MessageCore Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Returns whichever dictionary is current; RestartMessageStat swaps in a new one, so a
        /// reference taken earlier keeps the old counts.
        /// </summary>
        public Dictionary<Type, MessageStatInfo> MessageStatInfos
        {
            get
            {
                return messageStatInfos;
            }
        }


        /// <summary>
        /// Bit 0x80 marks the last byte of a length prefix, and 0x80 (128) is also the first length
        /// that needs a second byte. Lengths are written as 7-bit groups, low group first: 5
        /// becomes 0x85, and 200 becomes 0x48 (200 &amp; 0x7F = 72) then 0x81 (200 &gt;&gt; 7 = 1,
        /// plus the end bit).
        /// </summary>
        private const int ONE_BYTE_MAX = 0x80;
        /// <summary>
        /// 16384 = 2^14, the most two 7-bit groups can hold; strings and arrays of this length or
        /// more are rejected, so prefixes never exceed two bytes.
        /// </summary>
        private const int TWO_BYTE_MAX = 0x4000;

        public const int kInt32Size = 4;
        public const int kByteSize = 1;
        public const int kBoolSize = 1;

        /// <summary>
        /// Filled by RegisterMessage: type to code for building, and code to type plus type to
        /// unpacker for decoding. Each is null until Init runs.
        /// </summary>
        private Dictionary<Type, short> _allMessages;
        private Dictionary<short, Type> _allMessageCodes;
        private Dictionary<Type, UnpackMethod> _allUnpackMethods;

        private Dictionary<Type, MessageStatInfo> messageStatInfos;
        private DateTime startTime;
        private bool enableMessageStat = false;
        public MessageCore()
        {
            messageStatInfos = new Dictionary<Type, MessageStatInfo>();
            startTime = DateTime.Now;
        }

        /// <summary>
        /// Category bits of the type mark. For scalars the low nibble holds the value's byte size,
        /// with 1 added for unsigned types (ushort 0x03, uint 0x05); bool is 0x41 and float 0x14.
        /// Array marks are built from ONE_BYTE_MAX, which has the same value as ARRAY_MASK.
        /// </summary>
        const byte INTEGER_MASK = 0x00;
        const byte FLOAT_MASK = 0x10;
        const byte STRING_MASK = 0x20;
        const byte BOOL_MASK = 0x40;
        const byte ARRAY_MASK = 0x80;

        /// <summary>
        /// Sizes the result with GetStringBuildLength first, so the array holds exactly the
        /// prefixed strings with no spare bytes; the overloads taking a buffer instead return the
        /// index after the last byte written.
        /// </summary>
        public static byte[] BuildASCIIString(params string[] strs)
        {
            byte[] res = new byte[GetStringBuildLength(Encoding.ASCII, strs)];

            BuildString(Encoding.ASCII, res, 0, strs);

            return res;
        }

        public static int BuildASCIIString(string str, byte[] buffer, int index)
        {
            return BuildString(Encoding.ASCII, buffer, index, str);
        }
        public static int BuildASCIIString(byte[] buffer, int index, params string[] strs)
        {
            return BuildString(Encoding.ASCII, buffer, index, strs);
        }

        public static byte[] BuildUTF8String(params string[] strs)
        {
            byte[] res = new byte[GetStringBuildLength(Encoding.UTF8, strs)];

            BuildString(Encoding.UTF8, res, 0, strs);

            return res;
        }

        public static int BuildUTF8String(string str, byte[] buffer, int index)
        {
            return BuildString(Encoding.UTF8, buffer, index, str);
        }

        /// <summary>
        /// Writes each string as a length prefix followed by its encoded bytes, with no separator,
        /// and returns the next free index. The caller must supply a buffer as large as
        /// GetStringBuildLength computes. A string of 16384 or more encoded bytes throws before any
        /// of it is written, though earlier strings in the same call stay written.
        /// </summary>
        public static int BuildString(Encoding encoding, byte[] buffer, int index, params string[] strs)
        {
            foreach (string str in strs)
            {
                int length = encoding.GetByteCount(str);

                if (length >= TWO_BYTE_MAX)
                {
                    throw new Exception("Can't Build string more len than " + TWO_BYTE_MAX + ".");
                }

                // Emits the low 7 bits of a group without the end bit; since length is below
                // 16384, this runs at most once.
                for (; length >= ONE_BYTE_MAX; length >>= 7)
                {
                    buffer[index++] = (byte)((length & 0x7f));
                }
                // The last group carries the 0x80 end bit that UnpackString stops on. GetBytes
                // returns the count of bytes it wrote, which moves index past the string.
                buffer[index++] = (byte)(length & 0x7f | ONE_BYTE_MAX);
                index += encoding.GetBytes(str, 0, str.Length, buffer, index);
            }

            return index;
        }

        public static int BuildArrayValueObject(Array arr, byte[] buffer, int index)
        {
            return BuildArrayValueObject(buffer, index, arr);
        }


        /// <summary>
        /// Writes each array as a type mark (0x80 plus the element sub-type), the element count as
        /// a length prefix, then the element bytes. Numeric elements are copied raw by
        /// Buffer.BlockCopy, so they are in the machine's byte order, which the BitConverter reads
        /// on the unpack side also use. The caller must size the buffer, for instance with
        /// GetValueObjectBuildLength.
        /// </summary>
        public static int BuildArrayValueObject(byte[] buffer, int index, params Array[] arrs)
        {
            foreach (Array arr in arrs)
            {
                Type elementType = arr.GetType().GetElementType();

                Array elementDatas = null;

                // Sub-types are byte 1, short 2, ushort 3, int 4, uint 5, float 0x14 and string
                // 0x20; OR-ed onto 0x80 they give marks 0x81 to 0x85, 0x94 and 0xA0.
                byte typeMark = ONE_BYTE_MAX;
                int len = 0;
                if (elementType == typeof(byte))
                {
                    typeMark |= 1;
                    elementDatas = arr.Cast<byte>().ToArray();
                    len = elementDatas.Length;
                }
                else if (elementType == typeof(short))
                {
                    typeMark |= 2;
                    elementDatas = arr.Cast<short>().ToArray();
                    len = elementDatas.Length * 2;
                }
                else if (elementType == typeof(ushort))
                {
                    typeMark |= 3;
                    elementDatas = arr.Cast<ushort>().ToArray();
                    len = elementDatas.Length * 2;
                }
                else if (elementType == typeof(int))
                {
                    typeMark |= 4;
                    elementDatas = arr.Cast<int>().ToArray();
                    len = elementDatas.Length * 4;
                }
                else if (elementType == typeof(uint))
                {
                    typeMark |= 5;
                    elementDatas = arr.Cast<uint>().ToArray();
                    len = elementDatas.Length * 4;
                }
                else if (elementType == typeof(float))
                {
                    typeMark |= FLOAT_MASK | 4;
                    elementDatas = arr.Cast<float>().ToArray();
                    len = elementDatas.Length * 4;
                }
                else if (elementType == typeof(string))
                {
                    typeMark |= STRING_MASK;
                    // String elements are each length-prefixed UTF-8, so len is the total byte
                    // size of that encoding, while the count written below is still the number of
                    // strings.
                    elementDatas = BuildUTF8String(arr.Cast<string>().ToArray());
                    len = elementDatas.Length;
                }


                int elementCount = arr.Length;

                // A count of 16384 or more throws before the type mark is written, so nothing for
                // this array reaches the buffer.
                if (elementCount >= TWO_BYTE_MAX)
                {
                    throw new Exception("Can't Build array more len than " + TWO_BYTE_MAX + ".");
                }

                buffer[index++] = typeMark;

                for (; elementCount >= ONE_BYTE_MAX; elementCount >>= 7)
                {
                    buffer[index++] = (byte)((elementCount & 0x7f));
                }
                buffer[index++] = (byte)(elementCount & 0x7f | ONE_BYTE_MAX);

                // len is in bytes, not elements: 3 ints give len 12, which BlockCopy copies
                // straight after the count prefix.
                Buffer.BlockCopy(elementDatas, 0, buffer, index, len);
                index += len;
            }

            return index;
        }




        public static int BuildValueObject(object obj, byte[] buffer, int index)
        {
            return BuildValueObject(buffer, index, obj);
        }

        /// <summary>
        /// Writes each object with a leading type mark. Arrays go through BuildArrayValueObject,
        /// strings get mark 0x20 and a UTF-8 length prefix, and scalars get their size-carrying
        /// mark followed by their raw bytes. Any other type throws. Returns the index after the
        /// last byte written.
        /// </summary>
        public static int BuildValueObject(byte[] buffer, int index, params object[] objs)
        {
            foreach (object obj in objs)
            {
                if (obj is Array)
                {
                    index = BuildArrayValueObject(obj as Array, buffer, index);
                }
                else if (obj is string)
                {
                    buffer[index++] = STRING_MASK;

                    index = BuildUTF8String(obj as string, buffer, index);
                }
                else
                {
                    // length is the byte count copied and forms the mark's low nibble (unsigned
                    // types add 1), e.g. an int 7 yields mark 0x04 then its 4 bytes.
                    byte length = 0;
                    byte typeMark;

                    Array objs1 = null;
                    if (obj is bool)
                    {
                        length = 1;

                        typeMark = (byte)(length | BOOL_MASK);

                        objs1 = new bool[] { (bool)obj };
                    }
                    else if (obj is byte)
                    {
                        length = 1;
                        typeMark = (byte)(length | INTEGER_MASK);

                        objs1 = new byte[] { (byte)obj };
                    }
                    else if (obj is short)
                    {
                        length = 2;

                        typeMark = (byte)(length | INTEGER_MASK);

                        objs1 = new short[] { (short)obj };
                    }
                    else if (obj is ushort)
                    {
                        length = 2;

                        typeMark = (byte)(length | (1) | INTEGER_MASK);

                        objs1 = new ushort[] { (ushort)obj };
                    }
                    else if (obj is int)
                    {
                        length = 4;

                        typeMark = (byte)(length | INTEGER_MASK);

                        objs1 = new int[] { (int)obj };
                    }
                    else if (obj is uint)
                    {
                        length = 4;

                        typeMark = (byte)(length | (1) | INTEGER_MASK);

                        objs1 = new uint[] { (uint)obj };
                    }
                    else if (obj is float)
                    {
                        length = 4;

                        typeMark = (byte)(length | FLOAT_MASK);

                        objs1 = new float[] { (float)obj };
                    }
                    else
                    {
                        throw new Exception("UnSupport value type " + obj.GetType().Name + " for BuildValueObject");
                    }

                    buffer[index++] = typeMark;

                    // Wrapping the scalar in a one-element array lets Buffer.BlockCopy copy its
                    // bytes in the machine's byte order, matching the BitConverter reads in
                    // UnpackValueObject.
                    Buffer.BlockCopy(objs1, 0, buffer, index, length);

                    index += length;
                }
            }
            return index;
        }



        public static string UnpackASCIIString(byte[] buffer)
        {
            // Decodes from the start of buffer; the ref overloads instead continue from, and
            // advance, the caller's index.
            int index = 0;
            return UnpackString(Encoding.ASCII, buffer, ref index);
        }

        public static string UnpackASCIIString(byte[] buffer, ref int index)
        {
            return UnpackString(Encoding.ASCII, buffer, ref index);
        }

        public static string UnpackUTF8String(byte[] buffer)
        {
            int index = 0;
            return UnpackString(Encoding.UTF8, buffer, ref index);
        }

        public static string UnpackUTF8String(byte[] buffer, ref int index)
        {
            return UnpackString(Encoding.UTF8, buffer, ref index);
        }

        /// <summary>
        /// Reads a length prefix starting at index, checks that many bytes remain, then decodes
        /// them and leaves index just past the string. The prefix loop stops at the first byte with
        /// 0x80 set or at the end of the buffer.
        /// </summary>
        public static string UnpackString(Encoding encoding, byte[] buffer, ref int index)
        {
            byte t;
            int length = 0;
            int offset = 0;

            // Example: bytes 0x48 0x81 give 72 + (1 << 7) = 200.
            do
            {
                t = buffer[index++];
                length += ((t) & 0x7F) << (7 * offset);
                offset++;
            } while ((t & ONE_BYTE_MAX) == 0 && index < buffer.Length);

            // Checked before index moves, so a length larger than the remaining data throws
            // ArgumentOutOfRangeException instead of reading past the buffer.
            EnsureAvailable(buffer, index, length, 1);

            index += length;
            return encoding.GetString(buffer, index - length, length);
        }

        /// <summary>
        /// Throws when count or index is negative, or when count elements of elementSize bytes
        /// don't fit in what follows index. The product and remainder are computed as long so a
        /// huge count can't overflow int and slip past the check. Count 5 of size 4 at index 10 of
        /// a 28-byte buffer needs 20 &gt; 18, so it throws.
        /// </summary>
        private static void EnsureAvailable(byte[] buffer, int index, int count, int elementSize)
        {
            if (count < 0 || index < 0 || (long)count * elementSize > buffer.Length - (long)index)
            {
                throw new ArgumentOutOfRangeException("count", "Length prefix exceeds the remaining message data.");
            }
        }

        /// <summary>
        /// Called after the type mark has been read. Reads the element-count prefix, then picks the
        /// decoder from the mark's low seven bits; strings are matched by the 0x20 bit alone. A
        /// mark matching none returns null after the count has been consumed.
        /// </summary>
        public static Array UnpackArrayValueObject(byte typeMark, byte[] buffer, ref int index)
        {
            byte t;
            int len = 0;
            int offset = 0;
            do
            {
                t = buffer[index++];
                len += ((t) & 0x7F) << (7 * offset);
                offset++;
            } while ((t & ONE_BYTE_MAX) == 0 && index < buffer.Length);

            if ((typeMark & 0x7f) == 1)
            {
                return UnpackByteArray(buffer, len, ref index);
            }
            else if ((typeMark & 0x7f) == 2)
            {
                return UnpackInt16Array(buffer, len, ref index);
            }
            else if ((typeMark & 0x7f) == 3)
            {
                return UnpackUInt16Array(buffer, len, ref index);
            }
            else if ((typeMark & 0x7f) == 4)
            {
                return UnpackInt32Array(buffer, len, ref index);
            }
            else if ((typeMark & 0x7f) == 5)
            {
                return UnpackUInt32Array(buffer, len, ref index);
            }
            else if ((typeMark & 0x7f) == (FLOAT_MASK | 4))
            {
                return UnpackSingleArray(buffer, len, ref index);
            }
            else if ((typeMark & STRING_MASK) != 0)
            {
                return UnpackStringArray(buffer, len, ref index);
            }

            return null;
        }

        /// <summary>
        /// Each typed reader checks that len elements fit before allocating, so a corrupt count
        /// fails before a large array is allocated or the buffer is overrun. On success, index ends
        /// len times the element size further on.
        /// </summary>
        public static byte[] UnpackByteArray(byte[] buffer, int len, ref int index)
        {
            EnsureAvailable(buffer, index, len, 1);

            byte[] res = new byte[len];

            Buffer.BlockCopy(buffer, index, res, 0, len);

            index += len;

            return res;
        }

        public static short[] UnpackInt16Array(byte[] buffer, int len, ref int index)
        {
            EnsureAvailable(buffer, index, len, 2);
            short[] res = new short[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = BitConverter.ToInt16(buffer, index);

                index += 2;
            }
            return res;
        }

        public static ushort[] UnpackUInt16Array(byte[] buffer, int len, ref int index)
        {
            EnsureAvailable(buffer, index, len, 2);
            ushort[] res = new ushort[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = BitConverter.ToUInt16(buffer, index);

                index += 2;
            }
            return res;
        }

        public static int[] UnpackInt32Array(byte[] buffer, int len, ref int index)
        {
            EnsureAvailable(buffer, index, len, 4);
            int[] res = new int[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = BitConverter.ToInt32(buffer, index);

                index += 4;
            }
            return res;
        }

        public static uint[] UnpackUInt32Array(byte[] buffer, int len, ref int index)
        {
            EnsureAvailable(buffer, index, len, 4);
            uint[] res = new uint[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = BitConverter.ToUInt32(buffer, index);

                index += 4;
            }
            return res;
        }

        public static float[] UnpackSingleArray(byte[] buffer, int len, ref int index)
        {
            EnsureAvailable(buffer, index, len, 4);
            float[] res = new float[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = BitConverter.ToSingle(buffer, index);

                index += 4;
            }
            return res;
        }

        public static string[] UnpackStringArray(byte[] buffer, int len, ref int index)
        {
            // Each string needs at least its one-byte prefix, so len strings need at least len
            // bytes; this only bounds the count, and UnpackString checks each string's own length.
            EnsureAvailable(buffer, index, len, 1);
            string[] res = new string[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = UnpackUTF8String(buffer, ref index);
            }
            return res;
        }

        /// <summary>
        /// Reads one type mark and the value after it, advancing index past both. An unknown mark
        /// returns null with index moved past the mark only.
        /// </summary>
        public static object UnpackValueObject(byte[] buffer, ref int index)
        {
            byte typeMark = buffer[index++];

            object value;
            // Marks are compared whole, so each must match exactly what BuildValueObject writes:
            // 0x41 bool, 0x01 to 0x05 integers, 0x14 float, 0x20 string.
            if (typeMark == (BOOL_MASK | 1))
            {
                value = BitConverter.ToBoolean(buffer, index);
                index += 1;
            }


            else if (typeMark == (INTEGER_MASK | 1))
            {
                value = buffer[index];
                index += 1;
            }
            else if (typeMark == (INTEGER_MASK | 2))
            {
                value = BitConverter.ToInt16(buffer, index);
                index += 2;
            }
            else if (typeMark == (INTEGER_MASK | 3))
            {
                value = BitConverter.ToUInt16(buffer, index);
                index += 2;
            }
            else if (typeMark == (INTEGER_MASK | 4))
            {
                value = BitConverter.ToInt32(buffer, index);
                index += 4;
            }
            else if (typeMark == (INTEGER_MASK | 5))
            {
                value = BitConverter.ToUInt32(buffer, index);
                index += 4;
            }


            else if (typeMark == (FLOAT_MASK | 4))
            {
                value = BitConverter.ToSingle(buffer, index);
                // The mark's low nibble is the size, 4 for float.
                index += typeMark & 0x0f;
            }
            else if (typeMark == (STRING_MASK))
            {
                value = UnpackUTF8String(buffer, ref index);
            }
            else if ((typeMark & ONE_BYTE_MAX) != 0)
            {
                // Any remaining mark with the 0x80 bit is an array; the mark is passed on because
                // it carries the element sub-type.
                value = UnpackArrayValueObject(typeMark, buffer, ref index);
            }
            else
            {
                value = null;
            }

            return value;
        }

        public static int GetASCIIStringBuildLength(params string[] strs)
        {
            return GetStringBuildLength(Encoding.ASCII, strs);
        }

        public static int GetUTF8StringBuildLength(params string[] strs)
        {
            return GetStringBuildLength(Encoding.UTF8, strs);
        }
        /// <summary>
        /// Returns the bytes BuildString will write: one prefix byte below 128 encoded bytes, two
        /// from 128 up to 16383, plus the bytes themselves. Example: a 200-byte string counts 202.
        /// Throws on the same 16384 limit that BuildString enforces.
        /// </summary>
        public static int GetStringBuildLength(Encoding encoding, params string[] strs)
        {
            int length = 0;

            foreach (string str in strs)
            {
                int strLength = encoding.GetByteCount(str);

                if (strLength >= TWO_BYTE_MAX)
                {
                    throw new Exception("Can't Build string more len than " + TWO_BYTE_MAX + ".");
                }

                if (strLength < ONE_BYTE_MAX)
                {
                    length += 1;
                }
                else if (strLength < TWO_BYTE_MAX)
                {
                    length += 2;
                }

                length += strLength;
            }


            return length;
        }

        /// <summary>
        /// Counts each array's element-count prefix and element bytes but not its type mark, which
        /// GetValueObjectBuildLength adds. Three shorts give 1 + 6 = 7. Unsupported element types
        /// and counts of 16384 or more throw, so sizing first rejects such input before anything is
        /// written.
        /// </summary>
        public static int GetArrayValueBuildLength(params Array[] arrs)
        {
            int length = 0;
            foreach (Array arr in arrs)
            {
                if (arr.Length >= TWO_BYTE_MAX)
                {
                    throw new Exception("Can't Build array more len than " + TWO_BYTE_MAX + ".");
                }

                if (arr.Length < ONE_BYTE_MAX)
                {
                    length += 1;
                }
                else if (arr.Length < TWO_BYTE_MAX)
                {
                    length += 2;
                }


                Type elementType = arr.GetType().GetElementType();

                if (elementType == typeof(byte))
                {
                    length += arr.Length;
                }
                else if (elementType == typeof(short))
                {
                    length += arr.Length * 2;
                }
                else if (elementType == typeof(ushort))
                {
                    length += arr.Length * 2;
                }
                else if (elementType == typeof(int))
                {
                    length += arr.Length * 4;
                }
                else if (elementType == typeof(uint))
                {
                    length += arr.Length * 4;
                }
                else if (elementType == typeof(float))
                {
                    length += arr.Length * 4;
                }
                else if (elementType == typeof(string))
                {
                    // Matches BuildArrayValueObject's string case: the sum of each element's
                    // prefixed UTF-8 length.
                    length += GetStringBuildLength(Encoding.UTF8, (arr as string[]));
                }
                else
                {
                    throw new Exception("UnSupport value type " + arr.GetType().Name + " for BuildValueObject");
                }
            }
            return length;
        }

        /// <summary>
        /// Mirrors BuildValueObject byte for byte, so its result can size the buffer exactly: one
        /// type-mark byte per value plus the array, string or scalar bytes. Example: (int 7, "ab")
        /// gives 1 + 4 + 1 + 1 + 2 = 9.
        /// </summary>
        public static int GetValueObjectBuildLength(params Object[] objs)
        {
            int length = 0;
            foreach (var obj in objs)
            {
                if (obj is Array)
                {
                    length += 1;

                    length += GetArrayValueBuildLength(obj as Array);
                }
                else if (obj is string)
                {
                    length += 1;  //TypeMark

                    length += GetStringBuildLength(Encoding.UTF8, obj as string);
                }
                else
                {
                    length += 1; //TypeMark


                    if (obj is bool)
                    {
                        length += 1;
                    }
                    else if (obj is byte)
                    {
                        length += 1;
                    }
                    else if (obj is short)
                    {
                        length += 2;
                    }
                    else if (obj is ushort)
                    {
                        length += 2;
                    }
                    else if (obj is int)
                    {
                        length += 4;
                    }
                    else if (obj is uint)
                    {
                        length += 4;
                    }
                    else if (obj is float)
                    {
                        length += 4;
                    }
                    else
                    {
                        throw new Exception("UnSupport value type " + obj.GetType().Name + " for BuildValueObject");
                    }
                }
            }
            return length;
        }






        // Unpack For Prop
        public static int GetPropRewardsBuildLength(Dictionary<Base.RewardType, int> propRewards)
        {
            // Layout written by BuildPropRewards: a 4-byte count, then 5 bytes per entry (1-byte
            // key, 4-byte value); two entries need 4 + 10 = 14.
            int length = 4 + 5 * propRewards.Count;

            return length;
        }
        /// <summary>
        /// Writes the count and then each entry in the dictionary's enumeration order, storing the
        /// key as a single byte. The buffer must have GetPropRewardsBuildLength bytes free from
        /// index.
        /// </summary>
        public static int BuildPropRewards(Dictionary<Base.RewardType, int> propRewards, byte[] buffer, int index)
        {
            int length = propRewards.Count;

            Buffer.BlockCopy(new int[] { length }, 0, buffer, index, 4);
            index += 4;

            foreach (var kvp in propRewards)
            {
                byte key = (byte)kvp.Key;
                Buffer.BlockCopy(new byte[] { key }, 0, buffer, index, 1);
                index++;

                int value = kvp.Value;

                Buffer.BlockCopy(new int[] { value }, 0, buffer, index, 4);

                index += 4;
            }
            return index;
        }

        /// <summary>
        /// Reads the 4-byte count, checks that count times 5 bytes remain, then rebuilds the
        /// dictionary; a repeated key makes Dictionary.Add throw ArgumentException. Index ends past
        /// the last entry.
        /// </summary>
        public static Dictionary<Base.RewardType, int> UnpackPropRewards(byte[] buffer, ref int index)
        {
            int len = BitConverter.ToInt32(buffer, index); index += 4;

            EnsureAvailable(buffer, index, len, 5);

            var propRewards = new Dictionary<Base.RewardType, int>();

            for (int i = 0; i < len; i++)
            {
                Base.RewardType key = (Base.RewardType)buffer[index];
                index += 1;

                int value = BitConverter.ToInt32(buffer, index); index += 4;

                propRewards.Add(key, value);
            }

            return propRewards;
        }

        // Unpack for Item

        public static int GetItemRewardsBuildLength(Dictionary<int, int> itemRewards)
        {
            // Layout written by BuildItemRewards: a 4-byte count, then 8 bytes per entry (key and
            // value as ints); three entries need 4 + 24 = 28.
            int length = 4 + 8 * itemRewards.Count;

            return length;
        }
        public static int BuildItemRewards(Dictionary<int, int> itemRewards, byte[] buffer, int index)
        {
            int length = itemRewards.Count;

            Buffer.BlockCopy(new int[] { length }, 0, buffer, index, 4);
            index += 4;

            foreach (var kvp in itemRewards)
            {
                int key = kvp.Key;
                int value = kvp.Value;

                // Key and value go in one 8-byte copy, key first, which is the order
                // UnpackItemRewards reads them.
                Buffer.BlockCopy(new int[] { key, value }, 0, buffer, index, 8);

                index += 8;
            }
            // 8 * len
            return index;
        }

        /// <summary>
        /// Same checks as UnpackPropRewards with 8 bytes per entry. A negative or too large count
        /// throws before the dictionary is built, and a repeated key throws from Add.
        /// </summary>
        public static Dictionary<int, int> UnpackItemRewards(byte[] buffer, ref int index)
        {
            int len = BitConverter.ToInt32(buffer, index); index += 4;

            EnsureAvailable(buffer, index, len, 8);

            Dictionary<int, int> itemRewards = new Dictionary<int, int>();

            for (int i = 0; i < len; i++)
            {
                int key = BitConverter.ToInt32(buffer, index); index += 4;
                int value = BitConverter.ToInt32(buffer, index); index += 4;

                itemRewards.Add(key, value);
            }

            return itemRewards;
        }

        /// <summary>
        /// Creates empty maps and registers the common and game messages into them. Calling it
        /// again discards any earlier registrations before re-registering these sets.
        /// </summary>
        public void Init()
        {
            _allMessages = new Dictionary<Type, short>();
            _allMessageCodes = new Dictionary<short, Type>();
            _allUnpackMethods = new Dictionary<Type, UnpackMethod>();

            Common.RegisterCommonMessages();
            Game.RegisterGameMessages();
        }

        /// <summary>
        /// Expects four leading bytes, which are skipped, then the 2-byte code at offset 4 and the
        /// payload from offset 6. The payload is copied to its own array and handed to the
        /// registered unpacker, and messageType is set to the code's type.
        /// </summary>
        public object[] UnpackMessage(byte[] data, ref Type messageType)
        {
            short code = BitConverter.ToInt16(data, 4);

            if (!_allMessageCodes.ContainsKey(code))
            {
                // An unknown code yields an empty array and leaves messageType as the caller
                // passed it.
                return new object[] { };
            }

            messageType = _allMessageCodes[code];

            byte[] realdata = new byte[data.Length - 6];
            Buffer.BlockCopy(data, 6, realdata, 0, data.Length - 6);

            return _allUnpackMethods[messageType](realdata);
        }

        /// <summary>
        /// Later registration wins. Reusing a code points it at the new type in the code map, while
        /// the type that held it still maps to that code in the type map.
        /// </summary>
        internal void RegisterMessage(Type type, short code, UnpackMethod unpacker)
        {
            _allMessages[type] = code;
            _allMessageCodes[code] = type;
            _allUnpackMethods[type] = unpacker;
        }

        /// <summary>
        /// Returns the 2-byte code, in BinaryWriter's little-endian order, followed by the payload
        /// unchanged. An unregistered type throws KeyNotFoundException from the code lookup.
        /// </summary>
        internal byte[] BuildWithCode(Type type, byte[] data)
        {
            // The length is kept as an int so any payload size fits. It
            // is used only as the stream's starting capacity.
            int dataLenght = data.Length;
            int sendDataLenght = dataLenght + 2;

            short code = _allMessages[type];

            // Statistics count the payload size only, without the 2-byte code, so an empty Ping
            // records size 0.
            if (enableMessageStat)
            {
                statMessage(type, data.Length);
            }

            using (MemoryStream stream = new MemoryStream(sendDataLenght))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(code);
                writer.Write(data);

                writer.Flush();

                // GetBuffer returns the stream's whole internal array. Its capacity was set to
                // exactly the 2-byte code plus the data and nothing more is written, so the array
                // holds the message and no unused bytes.
                return stream.GetBuffer();
            }

        }

        /// <summary>
        /// Only switches recording on or off; counts already gathered stay until RestartMessageStat
        /// replaces them.
        /// </summary>
        public void EnableMessageStat(bool enabled)
        {
            this.enableMessageStat = enabled;
        }

        /// <summary>
        /// Builds a text report: totals over all recorded types, then one comma-separated row per
        /// type giving count, share of count, max size, total size and share of size. The products
        /// use long so count times 100 can't overflow int. If every recorded payload was empty, the
        /// size total is 0 and the size share prints as NaN.
        /// </summary>
        public string GenerateMessageStatContent()
        {
            long totalMessageCount = 0;
            long totalMessageSize = 0;
            foreach (var entry in messageStatInfos)
            {
                totalMessageCount += entry.Value.Count;
                totalMessageSize += entry.Value.TotalSize;
            }

            StringBuilder sbStatInfo = new StringBuilder();
            sbStatInfo.AppendLine("Send Message info");
            sbStatInfo.AppendLine(string.Format("startTime : {0}\nendTime : {1}", startTime, DateTime.Now));
            sbStatInfo.AppendLine(string.Format("totalMessageType : {0}\ntotalMessageCount : {1}\ntotalMessageSize : {2}", messageStatInfos.Count, totalMessageCount, totalMessageSize));
            // Header row naming the six columns written by the loop below.
            sbStatInfo.AppendLine("消息名,消息数量,占总数量百分比,消息最大值,消息总大小,占总消息大小百分比");

            foreach (var entry in messageStatInfos)
            {
                sbStatInfo.AppendLine(string.Format("{0},{1},{2}%,{3},{4},{5}%"
                    , entry.Key, entry.Value.Count, (float)(entry.Value.Count * 100L) / (float)totalMessageCount
                    , entry.Value.MaxSize, entry.Value.TotalSize, (float)(entry.Value.TotalSize * 100L) / (float)totalMessageSize));
            }
            sbStatInfo.AppendLine("\n\n");

            return sbStatInfo.ToString();
        }

        /// <summary>
        /// Starts a fresh measuring window: new empty counts, start time reset to now, and
        /// recording turned on.
        /// </summary>
        public void RestartMessageStat()
        {
            this.messageStatInfos = new Dictionary<Type, MessageStatInfo>();
            startTime = DateTime.Now;

            EnableMessageStat(true);
        }

        /// <summary>
        /// Adds one send to the type's entry, creating the entry on first use, and keeps the
        /// largest size seen. Writing stat back stores the changes whether MessageStatInfo is a
        /// class or a struct.
        /// </summary>
        private void statMessage(Type messageType, int size)
        {
            if (!messageStatInfos.ContainsKey(messageType))
            {
                messageStatInfos.Add(messageType, new MessageStatInfo());
            }

            var stat = messageStatInfos[messageType];

            stat.Count++;
            stat.TotalSize += size;
            stat.MaxSize = Math.Max(size, stat.MaxSize);

            messageStatInfos[messageType] = stat;
        }
    }

}
