/*
 * Defines paired message codecs: each static class has a Build that packs typed arguments into a
 * byte payload and an Unpack that reads such a payload back into an object array. Most builders
 * run two passes. They first add up the exact byte count, allocate the buffer once, then write
 * fields in a fixed order with a cursor that each MessageCore helper returns advanced. The payload
 * is handed to MessageCore.Instance.BuildWithCode together with the class's own type. Unpack must
 * read the same fields, in the same order and widths, that Build wrote. Many classes carry an
 * empty payload and act as bare signals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using SolriVio.Base;

namespace SolriVio.Message
{
    /// <summary>
    /// Payload is a run of entries with no count prefix: an ASCII hero UID followed by one slot
    /// byte per entry.
    /// </summary>
    public static class ChangeMissionFormation
    {
        /// <summary>
        /// Sizing and writing enumerate the same unmodified dictionary, so entry order and total
        /// length agree. For {"a": 2, "b": -1} the buffer is the two UID sizes plus 2. Slot 2 is
        /// written as byte 2, and -1 becomes 255 through the unchecked byte cast. Slots outside
        /// -1..254 wrap modulo 256 and read back as a different value. An empty dictionary yields
        /// an empty payload.
        /// </summary>
        public static byte[] Build(Dictionary<string, int> formationChangeInfo)
        {
            int bufferLength = 0;
            foreach (string heroUID in formationChangeInfo.Keys)
            {
                // Each entry costs whatever the ASCII helper reports for the UID plus one slot
                // byte. This must equal what BuildASCIIString writes, because the buffer is
                // allocated once and never grown.
                bufferLength += MessageCore.GetASCIIStringBuildLength(heroUID) + 1;
            }

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;
            foreach (string heroUID in formationChangeInfo.Keys)
            {
                // BuildASCIIString returns the position just past the string, which is where the
                // slot byte goes.
                currentLength = MessageCore.BuildASCIIString(heroUID, buffer, currentLength);

                Buffer.BlockCopy(new byte[] { (byte)formationChangeInfo[heroUID] },
                    0, buffer, currentLength, 1);
                currentLength += 1;
            }
            return MessageCore.Instance.BuildWithCode(typeof(ChangeMissionFormation), buffer);
        }

        /// <summary>
        /// Reads entries until the cursor reaches data.Length, so data must contain this payload
        /// and nothing after it; an empty array gives an empty dictionary. Byte 255 is turned back
        /// into -1, matching how Build encodes -1. A UID repeated on the wire makes Dictionary.Add
        /// throw ArgumentException. The result is a one-element array holding the dictionary.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;

            Dictionary<string, int> formationChangeInfo = new Dictionary<string, int>();
            while (currentLength < data.Length)
            {
                string heroUID = MessageCore.UnpackASCIIString(data, ref currentLength);
                // The slot byte sits directly after the string, at the cursor UnpackASCIIString
                // left behind.
                int slotIndex = (int)data[currentLength];
                currentLength += 1;
                if (slotIndex == 255)
                {
                    slotIndex = -1;
                }
                formationChangeInfo.Add(heroUID, slotIndex);
            }
            return new object[] { formationChangeInfo };
        }
    }

    /// <summary>
    /// Reply with an empty payload; Unpack ignores data and returns an empty array.
    /// </summary>
    public static class ChangeMissionFormationSucceeded
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(ChangeMissionFormationSucceeded), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Same empty-payload shape as the success reply, told apart only by the type passed to
    /// BuildWithCode.
    /// </summary>
    public static class ChangeMissionFormationFailed
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(ChangeMissionFormationFailed), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Request carrying no fields; only its type is sent.
    /// </summary>
    public static class RequestFormationForPVPGuard
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(RequestFormationForPVPGuard), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Empty-payload message; its Unpack returns an empty array whatever data holds.
    /// </summary>
    public static class FormationForPVPGuardEnd
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(FormationForPVPGuardEnd), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Uses the same entry layout as ChangeMissionFormation: UID, then one slot byte, with 255
    /// standing for -1 and entries read until the end of data.
    /// </summary>
    public static class FormationForPVPGuard
    {
        /// <summary>
        /// An entry is the UID size plus one byte. Two heroes with 3-byte UID encodings would make
        /// a 2 × (3 + 1) = 8 byte buffer.
        /// </summary>
        public static byte[] Build(Dictionary<string, int> heroFormation)
        {
            int bufferLength = 0;
            foreach (string heroUID in heroFormation.Keys)
            {
                bufferLength += MessageCore.GetASCIIStringBuildLength(heroUID) + 1;
            }

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;
            foreach (string heroUID in heroFormation.Keys)
            {
                currentLength = MessageCore.BuildASCIIString(heroUID, buffer, currentLength);

                Buffer.BlockCopy(new byte[] { (byte)heroFormation[heroUID] },
                    0, buffer, currentLength, 1);
                currentLength += 1;
            }
            return MessageCore.Instance.BuildWithCode(typeof(FormationForPVPGuard), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;

            Dictionary<string, int> heroFormation = new Dictionary<string, int>();
            while (currentLength < data.Length)
            {
                string heroUID = MessageCore.UnpackASCIIString(data, ref currentLength);
                int slotIndex = (int)data[currentLength];
                currentLength += 1;
                // 255 is the byte form of -1 produced by Build's cast, so it is mapped back here.
                if (slotIndex == 255)
                {
                    slotIndex = -1;
                }
                heroFormation.Add(heroUID, slotIndex);
            }
            return new object[] { heroFormation };
        }
    }

    /// <summary>
    /// Carries UID-to-slot changes with the same wire layout as the other formation messages, sent
    /// under its own type.
    /// </summary>
    public static class ChangePVPGuardFormation
    {
        public static byte[] Build(Dictionary<string, int> formationChangeInfo)
        {
            int bufferLength = 0;
            foreach (string heroUID in formationChangeInfo.Keys)
            {
                bufferLength += MessageCore.GetASCIIStringBuildLength(heroUID) + 1;
            }

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;
            foreach (string heroUID in formationChangeInfo.Keys)
            {
                currentLength = MessageCore.BuildASCIIString(heroUID, buffer, currentLength);

                Buffer.BlockCopy(new byte[] { (byte)formationChangeInfo[heroUID] },
                    0, buffer, currentLength, 1);
                currentLength += 1;
            }
            return MessageCore.Instance.BuildWithCode(typeof(ChangePVPGuardFormation), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;

            Dictionary<string, int> formationChangeInfo = new Dictionary<string, int>();
            while (currentLength < data.Length)
            {
                string heroUID = MessageCore.UnpackASCIIString(data, ref currentLength);
                // Values 0..254 come back unchanged; only 255 is special.
                int slotIndex = (int)data[currentLength];
                currentLength += 1;
                if (slotIndex == 255)
                {
                    slotIndex = -1;
                }
                formationChangeInfo.Add(heroUID, slotIndex);
            }
            return new object[] { formationChangeInfo };
        }
    }

    /// <summary>
    /// Empty-payload reply.
    /// </summary>
    public static class ChangePVPGuardFormationSucceeded
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(ChangePVPGuardFormationSucceeded), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Empty-payload reply, differing from the success reply only by type.
    /// </summary>
    public static class ChangePVPGuardFormationFailed
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(ChangePVPGuardFormationFailed), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }
    
    /// <summary>
    /// Layout: a UTF-8 string written by MessageCore, then a scanTimes byte, then a type byte.
    /// </summary>
    public static class BackGroundNotice
    {
        public static byte[] Build(int type, string msg, int scanTimes)
        {

            // The two trailing bytes are the scanTimes and type values, each truncated to one
            // byte.
            int bufferLength = MessageCore.GetUTF8StringBuildLength(msg) + 2;

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;

            currentLength = MessageCore.BuildUTF8String(msg, buffer, currentLength);

            // scanTimes is written before type, and Unpack reads them in that order. Both are cut
            // to a single byte, so 300 arrives as 44.
            Buffer.BlockCopy(new byte[] { (byte)scanTimes, (byte)type },
                0, buffer, currentLength, 2);
            currentLength += 2;

            return MessageCore.Instance.BuildWithCode(typeof(BackGroundNotice), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;


            string msg = MessageCore.UnpackUTF8String(data, ref currentLength);
            // Post-increment reads the byte at the cursor and then moves the cursor on to the type
            // byte.
            int scanTimes = (int)data[currentLength++];
            int type = (int)data[currentLength++];

            // The returned order (type, msg, scanTimes) follows Build's parameter order rather
            // than the wire order.
            return new object[] { type, msg, scanTimes };
        }
    }

    /// <summary>
    /// Request with no fields.
    /// </summary>
    public static class RequestWorldChatInfo
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(RequestWorldChatInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Empty-payload marker; nothing is written or read.
    /// </summary>
    public static class WorldChatInfoBegin
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(WorldChatInfoBegin), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    public static class WorldChatInfoEnd
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(WorldChatInfoEnd), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Empty-payload message with no fields.
    /// </summary>
    public static class WorldChatInvalid
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(WorldChatInvalid), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Layout: a 16-bit byte count followed by that many UTF-8 bytes.
    /// </summary>
    public static class PostWorldChatMessage
    {
        public static byte[] Build(string msgContent)
        {
            // The prefix counts UTF-8 bytes, not chars. The string "é" is one char but two bytes,
            // so the payload becomes 2 + 2 = 4 bytes.
            int msgContentLength = System.Text.Encoding.UTF8.GetByteCount(msgContent);
            int bufferSize = sizeof(short) + msgContentLength;
            byte[] buffer = new byte[bufferSize];
            int cursor = 0;
            // The length is stored as a 16-bit signed value in host byte order by BlockCopy, and
            // BitConverter.ToInt16 reads it back in the same order. Byte counts must stay at or
            // below 32767 to round-trip.
            Buffer.BlockCopy(new short[] { (short)msgContentLength },
                0, buffer, cursor, sizeof(short));
            cursor += sizeof(short);
            // GetBytes takes the char count for its source range but writes msgContentLength
            // bytes, which is exactly the space reserved after the prefix.
            System.Text.Encoding.UTF8.GetBytes(msgContent,
                0, msgContent.Length, buffer, cursor);
            return MessageCore.Instance.BuildWithCode(typeof(PostWorldChatMessage), buffer);
        }

        public static object[] Unpack(Byte[] data)
        {
            int cursor = 0;
            short msgContentLength = BitConverter.ToInt16(data, cursor);
            cursor += sizeof(short);
            // Decodes exactly the prefixed number of bytes starting after the prefix.
            string msgContent = System.Text.Encoding.UTF8.GetString(data, cursor, msgContentLength);
            cursor += msgContentLength;

            return new object[] { msgContent };
        }
    }

    /// <summary>
    /// Packs a sender's identity, stats, chat text and send time into one payload whose string
    /// fields carry their own length prefixes.
    /// </summary>
    public static class BroadcastWorldChatMessage
    {
        /// <summary>
        /// For the name "Ann" and the message "hi", the size is the UID size + (2 + 3) + 4 + 1 + 4
        /// + 4 + (2 + 2) + 8, which is the UID size + 30. Every field is written in the same order
        /// it is counted here.
        /// </summary>
        public static byte[] Build(string senderUID, string senderName, int senderLevel, int senderStarLevel, int senderHallowPowerLevel,
            uint senderSurface, string msgContent, long time)
        {
            int senderNameLength = System.Text.Encoding.UTF8.GetByteCount(senderName);
            int msgContentLength = System.Text.Encoding.UTF8.GetByteCount(msgContent);
            int bufferSize = MessageCore.GetASCIIStringBuildLength(senderUID) +
                sizeof(short) + senderNameLength + // SenderName
                sizeof(Int32) + // SenderLevel
                sizeof(byte) + // SenderStarLevel
                sizeof(Int32) + // SenderHallowPowerLevel
                sizeof(UInt32) + // SenderSurface
                sizeof(short) + msgContentLength + // MsgContent
                sizeof(long); // SentTime

            byte[] buffer = new byte[bufferSize];
            int cursor = 0;

            cursor = MessageCore.BuildASCIIString(senderUID, buffer, cursor);
            // Name length goes first as a 16-bit value so the reader knows how many UTF-8 bytes to
            // take.
            Buffer.BlockCopy(new short[] { (short)senderNameLength },
                0, buffer, cursor, sizeof(short));
            cursor += sizeof(short);
            System.Text.Encoding.UTF8.GetBytes(senderName, 0, senderName.Length, buffer, cursor);
            cursor += senderNameLength;

            Buffer.BlockCopy(new Int32[] { senderLevel }, 0, buffer, cursor, sizeof(Int32));
            cursor += sizeof(Int32);

            // Star level takes a single byte, so only 0..255 survive; Unpack widens it back to
            // int.
            Buffer.BlockCopy(new byte[] { (byte)senderStarLevel }, 0, buffer, cursor, sizeof(byte));
            cursor += sizeof(byte);

            Buffer.BlockCopy(new Int32[] { senderHallowPowerLevel }, 0, buffer, cursor, sizeof(Int32));
            cursor += sizeof(Int32);

            Buffer.BlockCopy(new UInt32[] { senderSurface }, 0, buffer, cursor, sizeof(UInt32));
            cursor += sizeof(UInt32);

            Buffer.BlockCopy(new short[] { (short)msgContentLength },
                0, buffer, cursor, sizeof(short));
            cursor += sizeof(short);
            System.Text.Encoding.UTF8.GetBytes(msgContent, 0, msgContent.Length, buffer, cursor);
            cursor += msgContentLength;

            // The 8-byte time is the last field and fills the buffer exactly.
            Buffer.BlockCopy(new long[] { time }, 0, buffer, cursor, sizeof(long));

            return MessageCore.Instance.BuildWithCode(typeof(BroadcastWorldChatMessage), buffer);
        }

        /// <summary>
        /// Reads the fields in Build's order. Each variable-length string is bounded by its own
        /// 16-bit prefix, so a wrong prefix shifts every later field. Returns eight objects in
        /// Build's parameter order.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            int cursor = 0;
            string senderUID = MessageCore.UnpackASCIIString(data, ref cursor);
            short senderNameLength = BitConverter.ToInt16(data, cursor);
            cursor += sizeof(short);
            // The cursor then moves by the prefix value, the byte count, not by the decoded
            // string's length.
            string senderName = System.Text.Encoding.UTF8.GetString(data, cursor, senderNameLength);
            cursor += senderNameLength;

            int senderLevel = BitConverter.ToInt32(data, cursor);
            cursor += sizeof(Int32);

            // The single star-level byte sits between the two 4-byte level fields.
            int senderStarLevel = (int)data[cursor];
            cursor += sizeof(byte);

            int senderHallowPowerLevel = BitConverter.ToInt32(data, cursor);
            cursor += sizeof(Int32);

            uint senderSurface = BitConverter.ToUInt32(data, cursor);
            cursor += sizeof(UInt32);

            short msgContentLength = BitConverter.ToInt16(data, cursor);
            cursor += sizeof(short);
            string msgContent =System.Text.Encoding.UTF8.GetString(data, cursor, msgContentLength);
            cursor += msgContentLength;

            long time = BitConverter.ToInt64(data, cursor);
            cursor += sizeof(long);

            return new object[] {senderUID, senderName, senderLevel,senderStarLevel,senderHallowPowerLevel,
                senderSurface,msgContent,time};
        }


    }

    /// <summary>
    /// A fixed 9-byte payload: one flag byte followed by two 4-byte ints.
    /// </summary>
    public static class DailyTaskInfo
    {
        /// <summary>
        /// The wire order differs from the parameter order: byte 0 holds the flag, bytes 1..4 the
        /// task type and bytes 5..8 the progress. sizeof(bool) is 1, so the buffer is 1 + 4 + 4 = 9
        /// bytes.
        /// </summary>
        public static byte[] Build(int dailyTaskType, int progress, bool hasRecieved)
        {
            int bufferSize = sizeof(int) + sizeof(int) + sizeof(bool);

            byte[] buffer = new byte[bufferSize];
            int cursor = 0;

            Buffer.BlockCopy(new bool[] { hasRecieved }, 0, buffer, cursor, sizeof(bool));
            cursor += sizeof(bool);
            // Both ints go in one BlockCopy of an int array, laid out back to back in host byte
            // order.
            Buffer.BlockCopy(new int[] { dailyTaskType, progress}, 0, buffer, cursor, sizeof(int) * 2);

            return MessageCore.Instance.BuildWithCode(typeof(DailyTaskInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int cursor = 0;
            // ToBoolean treats any non-zero byte as true.
            bool hasRecieved = BitConverter.ToBoolean(data, cursor);
            cursor += sizeof(bool);

            int dailyTaskType = BitConverter.ToInt32(data, cursor);
            cursor += sizeof(int);
            int progress = BitConverter.ToInt32(data, cursor);
            cursor += sizeof(int);

            // Returned in parameter order (type, progress, flag), not wire order.
            return new object[] { dailyTaskType, progress, hasRecieved };
        }
    }

    public static class ResetDailyTask
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(ResetDailyTask), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Payload is one byte holding the type, so values wrap modulo 256. Unpack reads only data[0],
    /// and an empty array throws IndexOutOfRangeException.
    /// </summary>
    public static class RecieveDailyTaskReward
    {
        public static byte[] Build(int type)
        {
            byte[] buffer = new byte[1];

            Buffer.BlockCopy(new byte[] { (byte)type }, 0, buffer, 0, 1);

            return MessageCore.Instance.BuildWithCode(typeof(RecieveDailyTaskReward), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int type = (int)data[0];

            return new object[] { type };
        }
    }
    

    /// <summary>
    /// Layout: an ASCII opponent UID followed by the CombatSource value as a 4-byte int.
    /// </summary>
    public static class RequestPVPOppoentInfo
    {
        public static byte[] Build(string oppoentUID, CombatSource combatType)
        {
            int bufferSize = MessageCore.GetASCIIStringBuildLength(oppoentUID) + sizeof(Int32);
            byte[] buffer = new byte[bufferSize];
            int cursor = 0;
            cursor = MessageCore.BuildASCIIString(oppoentUID, buffer, cursor);
            Buffer.BlockCopy(new int[] { (int)combatType }, 0, buffer, cursor, sizeof(int));
            cursor += sizeof(Int32);
            return MessageCore.Instance.BuildWithCode(typeof(RequestPVPOppoentInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int cursor = 0;
            string oppoentUID = MessageCore.UnpackASCIIString(data, ref cursor);
            // Any int casts to the enum, even one with no named member.
            CombatSource combatType = (CombatSource)BitConverter.ToInt32(data, cursor);
            cursor += sizeof(Int32);
            return new object[] { oppoentUID, combatType };
        }
    }

    /// <summary>
    /// Layout: a 4-byte round number at offset 0, then UID/slot entries as in the other formation
    /// messages.
    /// </summary>
    public static class PVPOpponentFormationInfo
    {
        public static byte[] Build(int round, Dictionary<string, int> heroFormation)
        {
            // Starts at 4 for the round, and each hero adds its UID size plus one slot byte. With
            // no heroes the payload is just the 4-byte round.
            int bufferLength = 4;
            foreach (string heroUID in heroFormation.Keys)
            {
                bufferLength += MessageCore.GetASCIIStringBuildLength(heroUID) + 1;
            }

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;

            Buffer.BlockCopy(new int[] { round }, 0, buffer, currentLength, 4);
            currentLength += 4;

            foreach (string heroUID in heroFormation.Keys)
            {
                currentLength = MessageCore.BuildASCIIString(heroUID, buffer, currentLength);

                Buffer.BlockCopy(new byte[] { (byte)heroFormation[heroUID] },
                    0, buffer, currentLength, 1);
                currentLength += 1;
            }
            return MessageCore.Instance.BuildWithCode(typeof(PVPOpponentFormationInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;
            // The round is fixed at offset 0, so the entry loop starts at byte 4. A payload
            // shorter than 4 bytes makes ToInt32 throw.
            int round = BitConverter.ToInt32(data, currentLength);
            currentLength += 4;
            Dictionary<string, int> heroFormation = new Dictionary<string, int>();
            while (currentLength < data.Length)
            {
                string heroUID = MessageCore.UnpackASCIIString(data, ref currentLength);
                int slotIndex = (int)data[currentLength];
                currentLength += 1;
                // 255 maps back to -1, as in the other formation messages.
                if (slotIndex == 255)
                {
                    slotIndex = -1;
                }
                heroFormation.Add(heroUID, slotIndex);
            }
            // Two elements come back: the round as an int and the UID-to-slot dictionary.
            return new object[] { round, heroFormation };
        }
    }

    /// <summary>
    /// Empty-payload message.
    /// </summary>
    public static class PVPOppoentInfoEnd
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(PVPOppoentInfoEnd), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    /// <summary>
    /// Carries a variable set of named values, each encoded as a one-byte key followed by a typed
    /// value written by MessageCore.
    /// </summary>
    public static class PVPOpponentInfo
    {
        /// <summary>
        /// Arguments alternate name and value. Each name becomes one byte through
        /// VariableCode.Encode. An odd argument count makes infos[index + 1] throw
        /// IndexOutOfRangeException. Two names that encode to the same byte make infoDict.Add
        /// throw.
        /// </summary>
        public static byte[] Build(params object[] infos)
        {
            int bufferLength = 0;
            var infoDict = new Dictionary<byte, object>();
            for (int index = 0; index < infos.Length; index += 2)
            {
                if (!(infos[index] is string))
                {
                    throw new System.Exception(string.Format("Invalid key type {0} when build PVPOpponentInfo.", infos[index].GetType().ToString()));
                }

                var key = VariableCode.Encode(infos[index] as string);
                var value = infos[index + 1];
                // A List<int> is swapped for an int array before the type check, since List<int>
                // is not among the accepted types.
                var intList = value as List<int>;
                if (intList != null)
                {
                    value = intList.ToArray();
                }
                // Only these primitive types, string, and their one-dimensional arrays pass;
                // anything else throws before any buffer is allocated.
                if (!(value is bool) && !(value is byte) && !(value is short) && !(value is ushort) &&
                    !(value is int) && !(value is uint) && !(value is float) && !(value is string) &&
                    !(value is byte[]) && !(value is short[]) && !(value is ushort[]) && !(value is int[]) &&
                    !(value is uint[]) && !(value is float[]) && !(value is string[]))
                {
                    throw new System.Exception(string.Format("Invalid PVPOpponentInfo value type {0} for {1}", value.GetType().ToString(), key));
                }
                // One byte for the key plus the size the helper reports for the value, which must
                // match what BuildValueObject writes.
                bufferLength += 1;
                bufferLength += MessageCore.GetValueObjectBuildLength(value);
                infoDict.Add(key, value);
            }

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;
            // Records are written in infoDict's enumeration order. Sizes were summed per value, so
            // the order does not affect the total length.
            foreach (var item in infoDict)
            {
                Buffer.BlockCopy(new byte[] { item.Key }, 0, buffer, currentLength, 1);
                currentLength += 1;
                currentLength = MessageCore.BuildValueObject(item.Value, buffer, currentLength);
            }

            return MessageCore.Instance.BuildWithCode(typeof(PVPOpponentInfo), buffer);
        }

        /// <summary>
        /// Reads a key byte and then a value, which UnpackValueObject consumes by advancing the
        /// cursor, until the end of data. Each byte is mapped back to a name through
        /// VariableCode.Decode. A repeated decoded name throws ArgumentException. Returns a
        /// one-element array holding the name-to-value dictionary.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            Dictionary<string, object> infos = new Dictionary<string, object>();

            int currentLength = 0;
            while (currentLength < data.Length)
            {
                var key = data[currentLength];
                ++currentLength;
                var value = MessageCore.UnpackValueObject(data, ref currentLength);
                infos.Add(VariableCode.Decode(key), value);
            }
            return new object[] { infos };
        }
    }

    /// <summary>
    /// Uses the same key-byte/value record format as PVPOpponentInfo; only the type given to
    /// BuildWithCode and the error texts differ.
    /// </summary>
    public static class PVPOpponentPetInfo
    {
        public static byte[] Build(params object[] infos)
        {
            int bufferLength = 0;
            var infoDict = new Dictionary<byte, object>();
            for (int index = 0; index < infos.Length; index += 2)
            {
                if (!(infos[index] is string))
                {
                    throw new System.Exception(string.Format("Invalid key type {0} when build PVPOpponentPetInfo.", infos[index].GetType().ToString()));
                }

                var key = VariableCode.Encode(infos[index] as string);
                var value = infos[index + 1];
                // List<int> is converted to int[] here as well, so callers may pass either.
                var intList = value as List<int>;
                if (intList != null)
                {
                    value = intList.ToArray();
                }
                if (!(value is bool) && !(value is byte) && !(value is short) && !(value is ushort) &&
                    !(value is int) && !(value is uint) && !(value is float) && !(value is string) &&
                    !(value is byte[]) && !(value is short[]) && !(value is ushort[]) && !(value is int[]) &&
                    !(value is uint[]) && !(value is float[]) && !(value is string[]))
                {
                    throw new System.Exception(string.Format("Invalid PVPOpponentPetInfo value type {0} for {1}", value.GetType().ToString(), key));
                }
                bufferLength += 1;
                bufferLength += MessageCore.GetValueObjectBuildLength(value);
                infoDict.Add(key, value);
            }

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;
            foreach (var item in infoDict)
            {
                Buffer.BlockCopy(new byte[] { item.Key }, 0, buffer, currentLength, 1);
                currentLength += 1;
                currentLength = MessageCore.BuildValueObject(item.Value, buffer, currentLength);
            }

            return MessageCore.Instance.BuildWithCode(typeof(PVPOpponentPetInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            Dictionary<string, object> infos = new Dictionary<string, object>();

            int currentLength = 0;
            while (currentLength < data.Length)
            {
                var key = data[currentLength];
                ++currentLength;
                var value = MessageCore.UnpackValueObject(data, ref currentLength);
                infos.Add(VariableCode.Decode(key), value);
            }
            return new object[] { infos };
        }
    }

    /// <summary>
    /// Same record format as PVPOpponentInfo, sent under its own type.
    /// </summary>
    public static class PVPOpponentGoddessInfo
    {
        public static byte[] Build(params object[] infos)
        {
            int bufferLength = 0;
            var infoDict = new Dictionary<byte, object>();
            for (int index = 0; index < infos.Length; index += 2)
            {
                if (!(infos[index] is string))
                {
                    throw new System.Exception(string.Format("Invalid key type {0} when build PVPOpponentGoddessInfo.", infos[index].GetType().ToString()));
                }

                var key = VariableCode.Encode(infos[index] as string);
                var value = infos[index + 1];
                var intList = value as List<int>;
                if (intList != null)
                {
                    value = intList.ToArray();
                }
                if (!(value is bool) && !(value is byte) && !(value is short) && !(value is ushort) &&
                    !(value is int) && !(value is uint) && !(value is float) && !(value is string) &&
                    !(value is byte[]) && !(value is short[]) && !(value is ushort[]) && !(value is int[]) &&
                    !(value is uint[]) && !(value is float[]) && !(value is string[]))
                {
                    throw new System.Exception(string.Format("Invalid PVPOpponentGoddessInfo value type {0} for {1}", value.GetType().ToString(), key));
                }
                bufferLength += 1;
                bufferLength += MessageCore.GetValueObjectBuildLength(value);
                infoDict.Add(key, value);
            }

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;
            // Each record is one key byte followed by the bytes BuildValueObject writes for its
            // value.
            foreach (var item in infoDict)
            {
                Buffer.BlockCopy(new byte[] { item.Key }, 0, buffer, currentLength, 1);
                currentLength += 1;
                currentLength = MessageCore.BuildValueObject(item.Value, buffer, currentLength);
            }

            return MessageCore.Instance.BuildWithCode(typeof(PVPOpponentGoddessInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            Dictionary<string, object> infos = new Dictionary<string, object>();

            int currentLength = 0;
            while (currentLength < data.Length)
            {
                var key = data[currentLength];
                ++currentLength;
                var value = MessageCore.UnpackValueObject(data, ref currentLength);
                infos.Add(VariableCode.Decode(key), value);
            }
            return new object[] { infos };
        }
    }

    /// <summary>
    /// Layout: ASCII mail UID, then a 16-bit length with the UTF-8 title, a 16-bit length with the
    /// UTF-8 content, an 8-byte time, property rewards, item rewards and one status byte.
    /// </summary>
    public static class MailInfo
    {
        /// <summary>
        /// For the title "Hi" and empty content, the size is the UID size + (2 + 2) + (2 + 0) + 8 +
        /// both reward sizes + 1. Empty content is sent as a zero prefix with no bytes after it.
        /// </summary>
        public static byte[] Build(string mailUID, string title, string content, long time,
            Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards, MailStatus status)
        {
            int bufferLength = MessageCore.GetASCIIStringBuildLength(mailUID);
            int titleLength = System.Text.Encoding.UTF8.GetByteCount(title);
            int contentLength = System.Text.Encoding.UTF8.GetByteCount(content);
            bufferLength += sizeof(short) + titleLength;
            bufferLength += sizeof(short) + contentLength;
            bufferLength += sizeof(long);
            // Reward sizes come from the same MessageCore helpers that write the rewards below,
            // which keeps the sizing and writing passes in step.
            bufferLength += MessageCore.GetPropRewardsBuildLength(propRewards);
            bufferLength += MessageCore.GetItemRewardsBuildLength(itemRewards);
            bufferLength += 1;

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;

            currentLength = MessageCore.BuildASCIIString(mailUID, buffer, currentLength);
            // Title length is a 16-bit byte count, so titles must encode to at most 32767 bytes to
            // read back.
            Buffer.BlockCopy(new short[] { (short)titleLength }, 0, buffer, currentLength, sizeof(short));
            currentLength += sizeof(short);
            System.Text.Encoding.UTF8.GetBytes(title, 0, title.Length, buffer, currentLength);
            currentLength += titleLength;

            Buffer.BlockCopy(new short[] { (short)contentLength }, 0, buffer, currentLength, sizeof(short));
            currentLength += sizeof(short);
            System.Text.Encoding.UTF8.GetBytes(content, 0, content.Length, buffer, currentLength);
            currentLength += contentLength;

            Buffer.BlockCopy(new long[] { time }, 0, buffer, currentLength, sizeof(long));
            currentLength += sizeof(long);

            currentLength = MessageCore.BuildPropRewards(propRewards, buffer, currentLength);
            currentLength = MessageCore.BuildItemRewards(itemRewards, buffer, currentLength);

            // Status is the final byte; the enum is narrowed to a byte.
            Buffer.BlockCopy(new byte[] {(byte)status},
                0, buffer, currentLength, 1);

            return MessageCore.Instance.BuildWithCode(typeof(MailInfo), buffer);
        }

        /// <summary>
        /// Reads the fields in the exact order Build wrote them. The reward helpers advance the
        /// cursor through ref, so the status byte is found right after them.
        /// </summary>
        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;
            string uid = MessageCore.UnpackASCIIString(data, ref currentLength);
            short titleLength = BitConverter.ToInt16(data, currentLength);
            currentLength += sizeof(short);
            string title = System.Text.Encoding.UTF8.GetString(data, currentLength, titleLength);
            currentLength += titleLength;
            short contentLength = BitConverter.ToInt16(data, currentLength);
            currentLength += sizeof(short);
            string content = System.Text.Encoding.UTF8.GetString(data, currentLength, contentLength);
            currentLength += contentLength;
            long time = BitConverter.ToInt64(data, currentLength);
            currentLength += sizeof(long);

            // Property rewards must be read before item rewards, matching the write order.
            Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards(data, ref currentLength);
            Dictionary<int, int> itemRewards = MessageCore.UnpackItemRewards(data, ref currentLength);

            // The status byte is read without advancing the cursor, since nothing follows it.
            MailStatus status = (MailStatus)data[currentLength];
            return new object[] { uid, title, content, time, propRewards, itemRewards, status };
        }
    }

    /// <summary>
    /// Payload is only the mail UID as an ASCII string.
    /// </summary>
    public static class ReadMail
    {
        public static byte[] Build(string mailUID)
        {
            int bufferLength = MessageCore.GetASCIIStringBuildLength(mailUID);

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;

            currentLength = MessageCore.BuildASCIIString(mailUID, buffer, currentLength);

            return MessageCore.Instance.BuildWithCode(typeof(ReadMail), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;
            string mailUID = MessageCore.UnpackASCIIString(data, ref currentLength);

            return new object[] { mailUID };
        }
    }

    /// <summary>
    /// Same single-UID layout as ReadMail, sent under its own type.
    /// </summary>
    public static class TakeMailRewards
    {
        public static byte[] Build(string mailUID)
        {
            int bufferLength = MessageCore.GetASCIIStringBuildLength(mailUID);

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;

            currentLength = MessageCore.BuildASCIIString(mailUID, buffer, currentLength);

            return MessageCore.Instance.BuildWithCode(typeof(TakeMailRewards), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;
            string mailUID = MessageCore.UnpackASCIIString(data, ref currentLength);

            return new object[] { mailUID };
        }
    }

    /// <summary>
    /// Layout: ASCII UID, a one-byte result flag, property rewards, then item rewards.
    /// </summary>
    public static class TakeMailRewardsResult
    {
        public static byte[] Build(string uid, bool result, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            // sizeof(bool) adds exactly one byte for the result flag.
            int bufferLength = MessageCore.GetASCIIStringBuildLength(uid) + sizeof(bool) ;
            bufferLength += MessageCore.GetPropRewardsBuildLength(propRewards);
            bufferLength += MessageCore.GetItemRewardsBuildLength(itemRewards);

            byte[] buffer = new byte[bufferLength];
            int currentLength = 0;

            currentLength = MessageCore.BuildASCIIString(uid, buffer, currentLength);
            Buffer.BlockCopy(new bool[] { result }, 0, buffer, currentLength, sizeof(bool));
            currentLength += sizeof(bool);

            currentLength = MessageCore.BuildPropRewards(propRewards, buffer, currentLength);
            currentLength = MessageCore.BuildItemRewards(itemRewards, buffer, currentLength);

            return MessageCore.Instance.BuildWithCode(typeof(TakeMailRewardsResult), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int currentLength = 0;
            string mailUID = MessageCore.UnpackASCIIString(data, ref currentLength);
            // Any non-zero byte reads as true.
            bool result = BitConverter.ToBoolean(data, currentLength);
            currentLength += sizeof(bool);

            Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards(data, ref currentLength);
            Dictionary<int, int> itemRewards = MessageCore.UnpackItemRewards(data, ref currentLength);

            return new object[] { mailUID, result, propRewards, itemRewards };
        }
    }
    /// <summary>
    /// Eight ASCII strings packed back to back with no count; Unpack must read all eight in the
    /// same order.
    /// </summary>
    public static class ReportTencentLoginInfo
    {
        /// <summary>
        /// Each string's size comes from GetASCIIStringBuildLength, so the single buffer holds all
        /// eight strings exactly.
        /// </summary>
        public static byte[] Build(string openId, string openKey, string payToken, string sessionId, string sessionType, string pf, string pfKey, string zoneId)
        {
            int bufferSize = 0;
            bufferSize += MessageCore.GetASCIIStringBuildLength(openId);
            bufferSize += MessageCore.GetASCIIStringBuildLength(openKey);
            bufferSize += MessageCore.GetASCIIStringBuildLength(payToken);
            bufferSize += MessageCore.GetASCIIStringBuildLength(sessionId);
            bufferSize += MessageCore.GetASCIIStringBuildLength(sessionType);
            bufferSize += MessageCore.GetASCIIStringBuildLength(pf);
            bufferSize += MessageCore.GetASCIIStringBuildLength(pfKey);
            bufferSize += MessageCore.GetASCIIStringBuildLength(zoneId);
            byte[] buffer = new byte[bufferSize];
            int cursor = 0;
            // Each call returns the cursor for the next string, and the order of the calls defines
            // the field order on the wire.
            cursor = MessageCore.BuildASCIIString(openId, buffer, cursor);
            cursor = MessageCore.BuildASCIIString(openKey, buffer, cursor);
            cursor = MessageCore.BuildASCIIString(payToken, buffer, cursor);
            cursor = MessageCore.BuildASCIIString(sessionId, buffer, cursor);
            cursor = MessageCore.BuildASCIIString(sessionType, buffer, cursor);
            cursor = MessageCore.BuildASCIIString(pf, buffer, cursor);
            cursor = MessageCore.BuildASCIIString(pfKey, buffer, cursor);
            cursor = MessageCore.BuildASCIIString(zoneId, buffer, cursor);
            return MessageCore.Instance.BuildWithCode(typeof(ReportTencentLoginInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int cursor = 0;
            string openId = MessageCore.UnpackASCIIString(data, ref cursor);
            string openKey = MessageCore.UnpackASCIIString(data, ref cursor);
            string payToken = MessageCore.UnpackASCIIString(data, ref cursor);
            string sessionId = MessageCore.UnpackASCIIString(data, ref cursor);
            string sessionType = MessageCore.UnpackASCIIString(data, ref cursor);
            string pf = MessageCore.UnpackASCIIString(data, ref cursor);
            string pfKey = MessageCore.UnpackASCIIString(data, ref cursor);
            string zoneId = MessageCore.UnpackASCIIString(data, ref cursor);
            return new object[] { openId, openKey, payToken, sessionId, sessionType, pf, pfKey, zoneId };
        }
    }

    /// <summary>
    /// Payload is the amount as a 4-byte int in host byte order.
    /// </summary>
    public static class ReportTencentPayInfo
    {
        public static byte[] Build(int amount)
        {
            int bufferSize = 0;
            bufferSize += sizeof(int);
            byte[] buffer = new byte[bufferSize];
            int cursor = 0;
            // The int is copied whole into the 4-byte buffer.
            Buffer.BlockCopy(new int[] { (int)amount }, 0, buffer, cursor, sizeof(int));
            cursor += 1;
            return MessageCore.Instance.BuildWithCode(typeof(ReportTencentPayInfo), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int cursor = 0;
            int amount = BitConverter.ToInt32(data, cursor);
            cursor += sizeof(int);
            return new object[] { amount };
        }
    }

    /// <summary>
    /// Same 4-byte amount layout as the pay report, sent under its own type.
    /// </summary>
    public static class DebugCharge
    {
        public static byte[] Build(int amount)
        {
            int bufferSize = 0;
            bufferSize += sizeof(int);
            byte[] buffer = new byte[bufferSize];
            int cursor = 0;
            Buffer.BlockCopy(new int[] { amount }, 0, buffer, cursor, sizeof(int));
            cursor += 1;
            return MessageCore.Instance.BuildWithCode(typeof(DebugCharge), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int cursor = 0;
            int amount = BitConverter.ToInt32(data, cursor);
            cursor += sizeof(int);
            return new object[] { amount };
        }
    }

    /// <summary>
    /// Payload is the KickoutType value as a 4-byte int.
    /// </summary>
    public static class Kickout
    {
        public static byte[] Build(KickoutType type)
        {
            int bufferSize = sizeof(int);
            byte[] buffer = new byte[bufferSize];
            int cursor = 0;
            Buffer.BlockCopy(new int[] { (int)type }, 0, buffer, cursor, sizeof(int));
            return MessageCore.Instance.BuildWithCode(typeof(Kickout), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            int cursor = 0;
            // Any int value casts to KickoutType, even one with no named member.
            KickoutType type = (KickoutType)BitConverter.ToInt32(data, cursor);
            cursor += sizeof(Int32);
            return new object[] { type };
        }
    }

    /// <summary>
    /// Empty-payload message with no fields.
    /// </summary>
    public static class ResetSanctuaryOpponents
    {
        public static byte[] Build()
        {
            byte[] buffer = new byte[0];

            return MessageCore.Instance.BuildWithCode(typeof(ResetSanctuaryOpponents), buffer);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }
}
