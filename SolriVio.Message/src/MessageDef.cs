/*
 * Defines one static class per message kind. Each pairs a Build that serializes its arguments into
 * a byte payload with an Unpack that reads that payload back into an Object array, in the same
 * field order. Build first sums the exact byte size of every field and allocates that buffer. It
 * writes strings through MessageCore's ASCII helpers and integers or floats through
 * Buffer.BlockCopy, then passes the payload and the class's Type to
 * MessageCore.Instance.BuildWithCode. Unpack moves a running index forward: UnpackASCIIString
 * advances it past each string, and the code steps it by four bytes past each integer.
 * Variable-length lists sit last in a payload, so their Unpack loops read until the data ends.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
    /// <summary>
    /// Payload layout is sourceUID, propName, then a four-byte propValue; Unpack returns them in
    /// that order as string, string and Int32.
    /// </summary>
    public static class ActorUpdated
    {
        public static byte[] Build(String sourceUID, String propName, Int32 propValue)
        {
            Int32 length = 0;
            // The length pass must mirror the write pass exactly. If the two strings encode to a
            // and b bytes, the buffer is a+b+4 bytes and propValue lands at offset a+b, filling it
            // to the end.
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += MessageCore.GetASCIIStringBuildLength(propName);
            length += sizeof(Int32);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            // BuildASCIIString returns the index just past what it wrote, so each call starts from
            // the previous call's result.
            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            index = MessageCore.BuildASCIIString(propName, buffer, index);
            // BlockCopy from a one-element Int32 array copies the integer's four bytes in the
            // machine's byte order. BitConverter.ToInt32 in Unpack reads in that same order, so
            // both ends agree when they share endianness.
            Buffer.BlockCopy(new Int32[] { propValue }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);
            return MessageCore.Instance.BuildWithCode(typeof(ActorUpdated), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            // UnpackASCIIString takes index by ref and moves it past the string, so the reads must
            // follow the exact order Build wrote.
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            String propName = MessageCore.UnpackASCIIString(data, ref index);
            Int32 propValue = BitConverter.ToInt32(data, index);
            return new object[] { sourceUID, propName, propValue };
        }
    }

    /// <summary>
    /// Payload is sourceUID followed by the four-byte rageValue, read back as string and Int32.
    /// </summary>
    public static class ActorRageChanged
    {
        public static byte[] Build(String sourceUID, Int32 rageValue)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            Buffer.BlockCopy(new Int32[] { rageValue }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);
            return MessageCore.Instance.BuildWithCode(typeof(ActorRageChanged), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 rageValue = BitConverter.ToInt32(data, index);
            return new object[] { sourceUID, rageValue };
        }
    }

    /// <summary>
    /// Payload is sourceUID, a four-byte castID, then one string-plus-Int32 pair per dictionary
    /// entry. The number of pairs is not written, so the pairs must stay last.
    /// </summary>
    public static class CombatCure
    {
        public static byte[] Build(String sourceUID, Int32 castID, Dictionary<string, Int32> cureInfo)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);

            // Each entry adds its key's encoded length plus four bytes. With two entries whose
            // keys encode to k1 and k2 bytes, the total is the sourceUID length + 4 + k1 + 4 + k2
            // + 4.
            foreach (KeyValuePair<string, Int32> value in cureInfo)
            {
                length += MessageCore.GetASCIIStringBuildLength(value.Key);
                length += sizeof(Int32);
            }

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            Buffer.BlockCopy(new Int32[] { castID }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);

            // This second pass over the same dictionary, with no change in between, visits entries
            // in the same order as the length pass, so the writes fill the buffer exactly.
            foreach (KeyValuePair<string, Int32> value in cureInfo)
            {
                index = MessageCore.BuildASCIIString(value.Key, buffer, index);
                Buffer.BlockCopy(new Int32[] { value.Value }, 0, buffer, index, sizeof(Int32));
                index += sizeof(Int32);
            }

            return MessageCore.Instance.BuildWithCode(typeof(CombatCure), buffer);
        }

        /// <summary>
        /// The dictionary comes back as the third element, so callers cast it back to
        /// Dictionary&lt;string, Int32&gt;.
        /// </summary>
        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 castID = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);

            Dictionary<string, Int32> cureInfo = new Dictionary<string, Int32>();

            // Pairs are read until the index reaches the end of data. An empty dictionary leaves
            // nothing after castID, so the loop does not run and an empty dictionary is returned.
            while (index < data.Length)
            {
                String targetUID = MessageCore.UnpackASCIIString(data, ref index);
                Int32 cureValue = BitConverter.ToInt32(data, index);
                index += sizeof(Int32);
                // Dictionary.Add throws on a repeated key; a payload built from a dictionary
                // carries each key once.
                cureInfo.Add(targetUID, cureValue);
            }

            return new object[] { sourceUID, castID, cureInfo };
        }
    }

    /// <summary>
    /// Payload is sourceUID, a four-byte castID, then every target UID with no count ahead of them,
    /// so the list has to be the final field.
    /// </summary>
    public static class CombatCast
    {
        public static byte[] Build(String sourceUID, Int32 castID, List<String> targetUIDs)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);

            // Only string lengths are added per target; unlike CombatCure, no per-item integer is
            // written.
            foreach (String targetUID in targetUIDs)
            {
                length += MessageCore.GetASCIIStringBuildLength(targetUID);
            }

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            Buffer.BlockCopy(new Int32[] { castID }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);

            foreach (String targetUID in targetUIDs)
            {
                index = MessageCore.BuildASCIIString(targetUID, buffer, index);
            }

            return MessageCore.Instance.BuildWithCode(typeof(CombatCast), buffer);
        }

        /// <summary>
        /// The target list comes back as the third element, typed List&lt;String&gt;.
        /// </summary>
        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 castID = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);

            List<String> targetUIDs = new List<String>();

            // Targets are read until the data runs out; an empty list passed to Build gives an
            // empty List here.
            while (index < data.Length)
            {
                String targetUID = MessageCore.UnpackASCIIString(data, ref index);
                targetUIDs.Add(targetUID);
            }

            return new object[] { sourceUID, castID, targetUIDs };
        }
    }

    /// <summary>
    /// Same shape as CombatCast, but with a four-byte auraType between castID and the trailing
    /// target list.
    /// </summary>
    public static class CombatApplyAura
    {
        public static byte[] Build(String sourceUID, Int32 castID, Int32 auraType, List<String> targetUIDs)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);
            length += sizeof(Int32);

            foreach (String targetUID in targetUIDs)
            {
                length += MessageCore.GetASCIIStringBuildLength(targetUID);
            }

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            // One BlockCopy writes both integers as eight adjacent bytes, castID first as the
            // array order sets. Unpack reads them back as two separate four-byte values in that
            // order.
            Buffer.BlockCopy(new Int32[] { castID, auraType }, 0, buffer, index, sizeof(Int32) + sizeof(Int32));
            index += sizeof(Int32) + sizeof(Int32);

            foreach (String targetUID in targetUIDs)
            {
                index = MessageCore.BuildASCIIString(targetUID, buffer, index);
            }

            return MessageCore.Instance.BuildWithCode(typeof(CombatApplyAura), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 castID = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);
            Int32 auraType = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);

            List<String> targetUIDs = new List<String>();

            // The target list is read to the end of data after the eight integer bytes.
            while (index < data.Length)
            {
                String targetUID = MessageCore.UnpackASCIIString(data, ref index);
                targetUIDs.Add(targetUID);
            }

            return new object[] { sourceUID, castID, auraType, targetUIDs };
        }
    }

    /// <summary>
    /// Payload is sourceUID, a four-byte damage, then damageReason. The integer sits between two
    /// strings, so Unpack must step index by four before the second string read.
    /// </summary>
    public static class ReceiveDamage
    {
        public static byte[] Build(String sourceUID, Int32 damage, String damageReason)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);
            length += MessageCore.GetASCIIStringBuildLength(damageReason);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            Buffer.BlockCopy(new Int32[] { damage }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);
            index = MessageCore.BuildASCIIString(damageReason, buffer, index);
            return MessageCore.Instance.BuildWithCode(typeof(ReceiveDamage), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 damage = BitConverter.ToInt32(data, index);
            // Without this step, the damageReason read would start inside the damage bytes.
            index += sizeof(Int32);
            String damageReason = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID, damage, damageReason };
        }
    }

    /// <summary>
    /// Payload holds only sourceUID. CombatBlock, CombatCriticalHit, CombatMagicImmune,
    /// CombatPhysicalImmune, CombatAbsorbDamage, CombatDeadRushTip and CombatDamageRushTip share
    /// this same one-string layout and differ only in the Type passed to BuildWithCode.
    /// </summary>
    public static class CombatHitBack
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            return MessageCore.Instance.BuildWithCode(typeof(CombatHitBack), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Payload is sourceUID followed by the raw bytes of every float in dodgePosition; the array
    /// length is not written.
    /// </summary>
    public static class CombatDodge
    {
        public static byte[] Build(String sourceUID, float[] dodgePosition)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            // Each float takes four bytes, so a three-element position adds 12 bytes after the
            // string.
            length += sizeof(float) * dodgePosition.Length;

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, index);
            Buffer.BlockCopy(dodgePosition, 0, buffer, index, sizeof(float) * dodgePosition.Length);
            index += sizeof(float) * dodgePosition.Length;
            return MessageCore.Instance.BuildWithCode(typeof(CombatDodge), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            // The float count is taken from the bytes left after the string, divided by four, so
            // 12 remaining bytes give a three-element array.
            float[] dodgePosition = new float[(data.Length - index) / sizeof(float)];
            Buffer.BlockCopy(data, index, dodgePosition, 0, data.Length - index);
            return new object[] { sourceUID, dodgePosition };
        }
    }

    /// <summary>
    /// Same single-string layout as CombatHitBack, tagged with its own Type.
    /// </summary>
    public static class CombatBlock
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            return MessageCore.Instance.BuildWithCode(typeof(CombatBlock), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Same single-string layout as CombatHitBack, tagged with its own Type.
    /// </summary>
    public static class CombatCriticalHit
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            return MessageCore.Instance.BuildWithCode(typeof(CombatCriticalHit), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Same single-string layout as CombatHitBack, tagged with its own Type.
    /// </summary>
    public static class CombatMagicImmune
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            return MessageCore.Instance.BuildWithCode(typeof(CombatMagicImmune), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Same single-string layout as CombatHitBack, tagged with its own Type.
    /// </summary>
    public static class CombatPhysicalImmune
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            return MessageCore.Instance.BuildWithCode(typeof(CombatPhysicalImmune), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Same single-string layout as CombatHitBack, tagged with its own Type.
    /// </summary>
    public static class CombatAbsorbDamage
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            return MessageCore.Instance.BuildWithCode(typeof(CombatAbsorbDamage), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Payload is sourceUID, statusName, then a four-byte duration, the same shape as ActorUpdated.
    /// </summary>
    public static class CombatStatusInfoUpdated
    {
        public static byte[] Build(String sourceUID, String statusName, Int32 duration)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += MessageCore.GetASCIIStringBuildLength(statusName);
            length += sizeof(Int32);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, index);
            index = MessageCore.BuildASCIIString(statusName, buffer, index);
            Buffer.BlockCopy(new Int32[] { duration }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);
            return MessageCore.Instance.BuildWithCode(typeof(CombatStatusInfoUpdated), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            String statusName = MessageCore.UnpackASCIIString(data, ref index);
            Int32 duration = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);
            return new object[] { sourceUID, statusName, duration };
        }
    }

    /// <summary>
    /// Payload is only the four-byte roundIndex with no string, so the buffer is exactly four bytes
    /// and the integer is written at offset zero.
    /// </summary>
    public static class RoundEnd
    {
        public static byte[] Build(Int32 roundIndex)
        {
            Int32 length = 0;
            length += sizeof(Int32);

            byte[] buffer = new byte[length];

            Buffer.BlockCopy(new Int32[] { roundIndex }, 0, buffer, 0, sizeof(Int32));
            return MessageCore.Instance.BuildWithCode(typeof(RoundEnd), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            // Reading starts at offset zero because this payload has no leading string.
            Int32 roundIndex = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);
            return new object[] { roundIndex };
        }
    }

    /// <summary>
    /// Both Build overloads produce the same layout, sourceUID then a four-byte skill ID, so one
    /// Unpack serves both.
    /// </summary>
    public static class CastUniqueSkill
    {
        // 未知;
        public static byte[] Build(String sourceUID)
        {
            // This overload writes -1 as the skill ID. Unpack cannot tell it apart from the
            // two-argument overload called with -1.
            Int32 skillID = -1;
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            Buffer.BlockCopy(new Int32[] { skillID }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);
            return MessageCore.Instance.BuildWithCode(typeof(CastUniqueSkill), buffer);
        }

        // 技能ID;
        public static byte[] Build(String sourceUID, Int32 skillID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            Buffer.BlockCopy(new Int32[] { skillID }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);
            return MessageCore.Instance.BuildWithCode(typeof(CastUniqueSkill), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 skillID = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);
            return new object[] { sourceUID, skillID };
        }
    }

    /// <summary>
    /// Carries no fields: Build passes an empty payload to BuildWithCode, and Unpack ignores data
    /// and returns an empty array.
    /// </summary>
    public static class ExecuteNextRound
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(ExecuteNextRound), new byte[] {});
        }

        public static Object[] Unpack(byte[] data)
        {
            return new object[] {};
        }
    }

    /// <summary>
    /// Same empty-payload pattern as ExecuteNextRound, tagged with its own Type.
    /// </summary>
    public static class ActorActionEnd
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(ActorActionEnd), new byte[] {});
        }

        public static Object[] Unpack(byte[] data)
        {
            return new object[] {};
        }
    }

    /// <summary>
    /// Payload is sourceUID followed by the four-byte cureValue, read back as string and Int32.
    /// </summary>
    public static class ReceiveCure
    {
        public static byte[] Build(String sourceUID, Int32 cureValue)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, 0);
            Buffer.BlockCopy(new Int32[] { cureValue }, 0, buffer, index, sizeof(Int32));
            return MessageCore.Instance.BuildWithCode(typeof(ReceiveCure), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 cureValue = BitConverter.ToInt32(data, index);
            return new object[] { sourceUID, cureValue };
        }
    }

    /// <summary>
    /// Same single-string layout as CombatHitBack, tagged with its own Type.
    /// </summary>
    public static class CombatDeadRushTip
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, index);
            return MessageCore.Instance.BuildWithCode(typeof(CombatDeadRushTip), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Same single-string layout as CombatHitBack, tagged with its own Type.
    /// </summary>
    public static class CombatDamageRushTip
    {
        public static byte[] Build(String sourceUID)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, index);
            return MessageCore.Instance.BuildWithCode(typeof(CombatDamageRushTip), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID };
        }
    }

    /// <summary>
    /// Payload is two strings, sourceUID then statusName, read back in that order.
    /// </summary>
    public static class CombatStatusRushTip
    {
        public static byte[] Build(String sourceUID, String statusName)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += MessageCore.GetASCIIStringBuildLength(statusName);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, index);
            index = MessageCore.BuildASCIIString(statusName, buffer, index);
            return MessageCore.Instance.BuildWithCode(typeof(CombatStatusRushTip), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            String statusName = MessageCore.UnpackASCIIString(data, ref index);
            return new object[] { sourceUID, statusName };
        }
    }

    /// <summary>
    /// Payload is sourceUID followed by the four-byte buffType, read back as string and Int32.
    /// </summary>
    public static class CombatBuffRushTip
    {
        public static byte[] Build(String sourceUID, Int32 buffType)
        {
            Int32 length = 0;
            length += MessageCore.GetASCIIStringBuildLength(sourceUID);
            length += sizeof(Int32);

            byte[] buffer = new byte[length];
            Int32 index = 0;

            index = MessageCore.BuildASCIIString(sourceUID, buffer, index);
            Buffer.BlockCopy(new Int32[] { buffType }, 0, buffer, index, sizeof(Int32));
            index += sizeof(Int32);
            return MessageCore.Instance.BuildWithCode(typeof(CombatBuffRushTip), buffer);
        }

        public static Object[] Unpack(byte[] data)
        {
            Int32 index = 0;
            String sourceUID = MessageCore.UnpackASCIIString(data, ref index);
            Int32 buffType = BitConverter.ToInt32(data, index);
            index += sizeof(Int32);
            return new object[] { sourceUID, buffType };
        }
    }

    /// <summary>
    /// Delegate taking a message Type, a 16-bit code and an UnpackMethod. Each class's static
    /// Unpack above matches the UnpackMethod signature.
    /// </summary>
    internal delegate void RegisterMessage(Type type, Int16 TypeCode, UnpackMethod unpacker);

    /// <summary>
    /// Plain mutable struct of three counters; TotalSize and Count are Int64 while MaxSize is
    /// Int32.
    /// </summary>
    public struct MessageStatInfo
    {
        public Int32 MaxSize;
        public Int64 TotalSize;
        public Int64 Count;
    }

    /// <summary>
    /// Matches every Unpack above: raw payload bytes in, decoded fields out as an Object array in
    /// the order Build wrote them.
    /// </summary>
    internal delegate Object[] UnpackMethod(byte[] data);
}
