/*
 * Encodes a slave UID, then one pair per hero: a hero UID and a one-byte formation slot. Strings
 * go through MessageCore's ASCII helpers, and Unpack rebuilds the UID and a dictionary from the
 * same layout.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message {
    public static class ChangeSlaveGuardFormation {
        public static byte[] Build(string slaveUID, Dictionary<string, int> formationChangeInfo) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(slaveUID);
            foreach(string heroUID in formationChangeInfo.Keys) {
                // Each hero adds its encoded string length plus one byte for the slot.
                byteLength += MessageCore.GetASCIIStringBuildLength(heroUID) + 1;
            }

            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
            foreach (string heroUID in formationChangeInfo.Keys) {
                offset = MessageCore.BuildASCIIString(heroUID, data, offset);
                // The slot is cut down to one byte, so -1 goes out as 255 and other values come
                // back unchanged only within 0–254.
                Buffer.BlockCopy(new byte[] { (byte)(formationChangeInfo[heroUID]) }, 0, data, offset, 1);
                offset += 1;
            }

            return MessageCore.Instance.BuildWithCode(typeof(ChangeSlaveGuardFormation), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
            Dictionary<string, int> formationChangeInfo = new Dictionary<string, int>();
            // UnpackASCIIString moves offset past the hero UID, data[offset] is the slot byte, and
            // the loop's offset++ then steps past it.
            for(;offset < data.Length; offset++) {
                string heroUID = MessageCore.UnpackASCIIString(data, ref offset);
                int ground = (int)data[offset];
                // 255 maps back to -1, which undoes the byte cast in Build.
                if (ground == 255)
                    ground = -1;
                formationChangeInfo.Add(heroUID, ground);
            }

            return new object[] { slaveUID, formationChangeInfo };
        }
    }
}
