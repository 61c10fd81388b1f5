/*
 * Encodes a goddess UID plus a set of named values, and decodes them into a name-to-value
 * dictionary. Build takes alternating name and value arguments and turns each name into a one-byte
 * code with VariableCode.Encode. It then checks the value's type and writes the UID, followed by a
 * code byte and the MessageCore value encoding for each pair. Unpack reads the UID, then reads
 * code-value pairs until the payload ends, mapping each code back to a name with
 * VariableCode.Decode.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class GoddessInfo
    {
        public static byte[] Build(string goddessUID, params object[] infos)
        {
            int dataLength = Message.MessageCore.GetASCIIStringBuildLength(goddessUID);
            Dictionary<byte, object> variableValues = new Dictionary<byte, object>();
            // Steps two at a time over name-value pairs; for example, ("level", 5, "skills", list)
            // visits i = 0 and i = 2.
            for (int i = 0; i < infos.Length; i += 2)
            {
                if (!(infos[i] is string))
                {
                    throw new Exception(string.Format("Invalid key type {0} when build GoddessInfo.", infos[i].GetType().ToString()));
                }

                byte variableCode = VariableCode.Encode(infos[i] as string);
                object value = infos[i + 1];
                // A List<int> is replaced by its array, so it passes the type check below and is
                // encoded as int[].
                if (value is List<int>)
                {
                    value = (value as List<int>).ToArray();
                }
                if (!(value is bool)
                    && !(value is byte)
                    && !(value is short)
                    && !(value is ushort)
                    && !(value is int)
                    && !(value is uint)
                    && !(value is float)
                    && !(value is string)
                    && !(value is byte[])
                    && !(value is short[])
                    && !(value is ushort[])
                    && !(value is int[])
                    && !(value is uint[])
                    && !(value is float[])
                    && !(value is string[]))
                {
                    throw new Exception(string.Format("Invalid GoddessInfo value type {0} for {1}", value.GetType().ToString(), variableCode));
                }
                // Adds one byte for the variable code plus the value's encoded size.
                dataLength += 1;
                dataLength += Message.MessageCore.GetValueObjectBuildLength(value);
                // Dictionary.Add throws if two names encode to the same code byte.
                variableValues.Add(variableCode, value);
            }

            byte[] data = new byte[dataLength];
            int position = 0;
            position = Message.MessageCore.BuildASCIIString(goddessUID, data, position);
            // Pairs are written in the dictionary's enumeration order; Unpack needs no particular
            // order because each value follows its own code.
            foreach (KeyValuePair<byte, object> pair in variableValues)
            {
                Buffer.BlockCopy(new byte[] { pair.Key }, 0, data, position, Message.MessageCore.kByteSize); position += Message.MessageCore.kByteSize;
                position = Message.MessageCore.BuildValueObject(pair.Value, data, position);
            }

            return Message.MessageCore.Instance.BuildWithCode(typeof(GoddessInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            int position = 0;
            string goddessUID = Message.MessageCore.UnpackASCIIString(data, ref position);
            Dictionary<string, object> variableValues = new Dictionary<string, object>();
            while (position < data.Length)
            {
                byte variableCode = data[position]; position += Message.MessageCore.kByteSize;
                object variableValue = Message.MessageCore.UnpackValueObject(data, ref position);
                variableValues.Add(VariableCode.Decode(variableCode), variableValue);
            }


            return new object[] { goddessUID, variableValues };
        }
    }
}
