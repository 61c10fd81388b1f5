/*
 * Builds 12-character base-36 IDs from random bits, a server number, the current second and a
 * per-second counter, using static state shared across calls. The singleton Instance separately
 * keeps a registry of objects keyed by these IDs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SolriVio.Base
{
    public class UIDUTIL
    {
        private static readonly char[] chars =
    {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9','A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'
    };

        private static readonly int charCount = chars.Length;
        private static int _lastTime = Utils.ToUnixTime();
        private static short _counter = 0;
        private static Random rand = Utils.GetRandom();

        private Dictionary<string, IUniqueID> _allUIDObjects;

        private static readonly UIDUTIL _instance = new UIDUTIL();
        public static UIDUTIL Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The 11-bit mask turns the default -1 into 2047.
        /// </summary>
        public static short ServerID = -1;

        public UIDUTIL()
        {
            _allUIDObjects = new Dictionary<string, IUniqueID>();
        }

        public static string CreateUID()
        {
            int currentTime = Utils.ToUnixTime();
            // The counter restarts at 0 whenever the second changes.
            if (currentTime != _lastTime)
            {
                _lastTime = currentTime;
                _counter = 0;
            }

            long result = 0;

            // Layout: 4 random bits at 58-61, server at 47-57, 31 time bits at 16-46, counter at
            // 0-15; bits 62-63 stay zero, so the value is non-negative.
            result |= (long)(rand.Next(16) & 15) << 58;
            result |= (long)(ServerID & 2047) << 47;
            result |= (long)(_lastTime & 2147483647) << 16;
            result |= (long)(_counter & 65535);

            _counter++;

            System.Text.StringBuilder sbLong = new StringBuilder(12);
            // The value is below 2^62, which is less than 36^12, so twelve digits always hold it;
            // inserting at the front puts the most significant digit first, padded with '0'.
            for (int i = 0; i < 12; i++)
            {
              
                int remainder = (int)(result % charCount);
                result /= charCount;
                sbLong.Insert(0, chars[remainder]);
            }

            return sbLong.ToString();
        }

        public static byte[] GetUIDBytes(string UID)
        {
            byte[] res = new byte[UID.Length];
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(UID), 0, res, 0, UID.Length);
            return res;
        }

        public void AddUIDObject(IUniqueID obj)
        {
            // Dictionary.Add throws if the UID is already registered.
            _allUIDObjects.Add(obj.UID, obj);
        }

        public void RemoveUIDObject(IUniqueID obj)
        {
            if (_allUIDObjects.ContainsKey(obj.UID))
            {
                _allUIDObjects.Remove(obj.UID);
            }
        }

        public T GetObjectByUID<T>(string uid) where T : class
        {
            // null for an unknown UID or an object that is not a T.
            if (!_allUIDObjects.ContainsKey(uid))
            {
                return null;
            }

            if (!(_allUIDObjects[uid] is T))
            {
                return null;
            }
            return _allUIDObjects[uid] as T;
        }
    }
}
