/*
 * Uses the same layout as ChangeSlaveGuardFormation: a slave UID, then for each hero a MessageCore
 * ASCII UID and a one-byte formation slot. Unpack returns the UID and a dictionary of hero UID to
 * slot.
 */
using System;
using System.Collections.Generic;

namespace SolriVio.Message {
    public static class FormationForSlaveGuard {
        public static byte[] Build(string slaveUID, Dictionary<string, int> heroFormation) {
            int byteLength = MessageCore.GetASCIIStringBuildLength(slaveUID);
            foreach (string heroUID in heroFormation.Keys) {
                // Each entry costs the hero UID's encoded length plus one slot byte; this sum must
                // be taken before allocation because the buffer is written in place.
                byteLength += MessageCore.GetASCIIStringBuildLength(heroUID) + 1;
            }

            byte[] data = new byte[byteLength];
            int offset = 0;
            offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
            foreach(string heroUID in heroFormation.Keys) {
                offset = MessageCore.BuildASCIIString(heroUID, data, offset);
                // The value is cast to a byte, so -1 is sent as 255.
                Buffer.BlockCopy(new byte[] { (byte)(heroFormation[heroUID]) }, 0, data, offset, 1);
                offset += 1;
            }

            return MessageCore.Instance.BuildWithCode(typeof(FormationForSlaveGuard), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
            Dictionary<string, int> formationChangeInfo = new Dictionary<string, int>();
            // After UnpackASCIIString returns, offset points at the slot byte, and the for-loop
            // increment skips over it before the next hero.
            for (; offset < data.Length; offset++) {
                string heroUID = MessageCore.UnpackASCIIString(data, ref offset);
                int ground = (int)data[offset];
                // 255 becomes -1 again on the receiving side.
                if (ground == 255)
                    ground = -1;
                formationChangeInfo.Add(heroUID, ground);
            }

            return new object[] { slaveUID, formationChangeInfo };
        }
    }
}
