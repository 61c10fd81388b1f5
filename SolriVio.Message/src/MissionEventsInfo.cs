/*
 * Serializes an order-to-index map of mission events as byte pairs with no count prefix. Unpack
 * reads pairs until the data runs out and returns the rebuilt dictionary.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class MissionEventsInfo
    {
        public static byte[] Build(Dictionary<int, int> events)
        {
            int dataLength = MessageCore.kByteSize * 2 * events.Count;

            byte[] data = new byte[dataLength];
            int position = 0;
            foreach (int order in events.Keys)
            {
                int index = events[order];
                // Each key and value is cast to a byte, so three events take six bytes and any
                // number above 255 keeps only its low 8 bits.
                Buffer.BlockCopy(new byte[2] { (byte)order, (byte)index }, 0, data, position, MessageCore.kByteSize * 2); position += MessageCore.kByteSize * 2;
            }

            return Message.MessageCore.Instance.BuildWithCode(typeof(MissionEventsInfo), data);
        }

        public static object[] Unpack(byte[] data)
        {
            Dictionary<int, int> eventlist = new Dictionary<int, int>();
            int position = 0;
            while (position < data.Length)
            {
                int order = data[position]; position += MessageCore.kByteSize;
                int index = data[position]; position += MessageCore.kByteSize;
                eventlist.Add(order, index);
            }

            return new object[1]{ eventlist };
        }
    }

}
