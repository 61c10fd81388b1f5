/*
 * Packs a map from event order to MissionEventStatus as two bytes per entry, order then status.
 * Unpack rebuilds the map by reading byte pairs until the payload ends.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class MissionEventStatusesInfo
    {
        public static byte[] Build(Dictionary<int, MissionEventStatus> eventStatuses)
        {
            int dataLength = MessageCore.kByteSize * 2 * eventStatuses.Count;

            byte[] data = new byte[dataLength];
            int position = 0;
            foreach (int order in eventStatuses.Keys)
            {
                MissionEventStatus status = eventStatuses[order];
                // Order and status are both narrowed to bytes, so only values 0 to 255 survive.
                // Orders 1 and 257 would both arrive as 1, and Dictionary.Add in Unpack throws on
                // that repeat.
                Buffer.BlockCopy(new byte[2] { (byte)order, (byte)status }, 0, data, position, MessageCore.kByteSize * 2); position += MessageCore.kByteSize * 2;
            }

            return Message.MessageCore.Instance.BuildWithCode(typeof(MissionEventStatusesInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            Dictionary<int, MissionEventStatus> statuses = new Dictionary<int, MissionEventStatus>();
            int position = 0;
            while (position < data.Length)
            {
                int order = data[position]; position += MessageCore.kByteSize;
                MissionEventStatus status = (MissionEventStatus)data[position]; position += MessageCore.kByteSize;
                statuses.Add(order, status);
            }

            return new object[1]{ statuses };
        }
    }

}
