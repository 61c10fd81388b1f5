/*
 * Collects static helpers used across the project: Unix time conversion, string encryption and
 * decryption under one fixed Rijndael key and IV, bit access on byte arrays, and a shared Random.
 * It also covers trailing-number handling, reflective method calls and player-name checks. Apart
 * from IsValidPlayerName using GetGBKLength, each helper stands alone and needs no prior call.
 */
using System.Security.Cryptography;
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
namespace SolriVio.Base
{

    public static class Utils
    {
        /// <summary>
        /// One or more ideographs in U+4E00–U+9FA5, ASCII letters or digits; spaces and punctuation
        /// fail.
        /// </summary>
        static string regPlayerName = @"^[\u4e00-\u9fa5A-Za-z0-9]+$";
        /// <summary>
        /// Encryption and decryption share this key and IV, so ciphertext only decrypts with the
        /// same pair.
        /// </summary>
        private static byte[] RIJNDAEL_KEY = Encoding.ASCII.GetBytes("<RIJNDAEL_KEY>");
        private static byte[] RIJNDAEL_IV = Encoding.ASCII.GetBytes("<RIJNDAEL_IV>");
        /// <summary>
        /// One instance shared through GetRandom, including by UIDUTIL.
        /// </summary>
        private static Random globalRandom = new Random();

        /// <summary>
        /// 从unix时间转换为普通系统时间
        /// </summary>
        /// <param name="unixTime">unix</param>
        public static DateTime FromUnixTime(int unixTime)
        {
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return time.AddSeconds(unixTime);
        }
        /// <summary>
        /// 获取当前系统时间转化为的unix时间
        /// </summary>
        /// <returns>unix time</returns>
        public static int ToUnixTime()
        {
            return Utils.ToUnixTime(DateTime.UtcNow);
        }

        public static int ToLocalUnixTime()
        {
            return Utils.ToLocalUnixTime(DateTime.Now);
        }

        /// <summary>
        /// 将时间转换为Unix时间
        /// </summary>
        public static int ToUnixTime(DateTime date)
        {
            DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Convert.ToInt32 rounds to the nearest second and throws OverflowException beyond the
            // int range. Subtraction ignores Kind, so a Local date is treated as a UTC clock
            // value.
            return Convert.ToInt32((date - d).TotalSeconds);
        }

        public static int ToLocalUnixTime(DateTime date)
        {
            // Subtracts the epoch converted to local time, so both sides are local clock values.
            return Convert.ToInt32((date - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds); 
        }

        public static byte[] EncryptStringToBytes(string plainText)
        {
            // An empty string throws the same exception as null.
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }
            byte[] buffer;
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = RIJNDAEL_KEY;
                rijndaelManaged.IV = RIJNDAEL_IV;
                ICryptoTransform transform = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                    {
                        using (StreamWriter writer = new StreamWriter(cryptoStream))
                        {
                            writer.Write(plainText);
                        }
                        // Disposing the writer first closes the CryptoStream, which flushes the
                        // final padded block; reading the array earlier would lose it.
                        buffer = memoryStream.ToArray();
                    }
                }
            }
            return buffer;
        }

        public static string DecryptStringFromBytes(byte[] cipherText)
        {
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            string plaintext = null;
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Key = RIJNDAEL_KEY;
                rijndaelManaged.IV = RIJNDAEL_IV;
                ICryptoTransform transform = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                using (MemoryStream memoryStream = new MemoryStream(cipherText))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                    {
                        using (StreamReader reader = new StreamReader(cryptoStream))
                        {
                            plaintext = reader.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }
        /// <summary>
        /// Bit 0 is the lowest bit of the last byte; index 9 in a 2-byte buffer reads bit 1 of
        /// buf[0]. An index past the buffer gives false.
        /// </summary>
        public static bool CheckBit(byte[] buf, int index)
        {
            int idxByte = index / 8;
            int idxBit = index % 8;
            if (idxByte >= buf.Length)
                return false;
            byte value = buf[buf.Length - idxByte - 1];
            return (value & (1 << idxBit)) > 0;
        }
        public static void SetBit(byte[] buf, int index, int bitValue)
        {
            int idxByte = index / 8;
            int idxBit = index % 8;
            byte value = buf[buf.Length - idxByte - 1];
            // ORs the shifted bitValue in, so set bits stay set; unlike CheckBit, an index past
            // the buffer throws.
            buf[buf.Length - idxByte - 1] = Convert.ToByte(value | bitValue << idxBit);
        }

        public static Random GetRandom()
        {
            return globalRandom;
        }

        /// <summary>
        /// 根据格式格式化时间，输出支持ASE语法
        /// </summary>
        public static string FormatDateTime(DateTime dt)
        {
            // In custom formats '/' and ':' become the current culture's separators.
            return dt.ToString("M/d/yyyy HH:mm:ss");
        }

        /// <summary>
        /// 去除末尾的数字
        /// </summary>
        public static string RemoveSuffixNumbers(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            // Walks back over trailing digits: "Item012" gives "Item", an all-digit string gives
            // an empty string.
            int pos = s.Length - 1;
            while (pos >= 0 && Char.IsDigit(s[pos]))
            {
                pos--;
            }

            return s.Substring(0, pos + 1);
        }

        public static int GetSuffixNumbers(string s)
        {
            // Matches the first digit anywhere and converts from there to the end: "Lv12" gives
            // 12, and a string without digits gives -1.
            Regex reg = new Regex(@"\d");
            Match m = reg.Match(s);
            if (m.Success)
            {
                return Convert.ToInt32(s.Substring(m.Index, s.Length - m.Index));
            }
            else
            {
                return -1;
            }
        }

        public static void InvokeMethods(object obj, List<MethodInfo> methods, params object[] paras)
        {
            if (null == obj || null == methods)
            {
                return;
            }

            // Methods run in list order with the same arguments; Invoke wraps a thrown exception
            // in TargetInvocationException, and rethrowing it skips the rest.
            foreach (var method in methods)
            {
                try
                {
                    method.Invoke(obj, paras);
                }
                catch (Exception exp)
                {
                    throw exp;
                }
            }
        }

        public static bool IsValidPlayerName(string name)
        {
            int len = GetGBKLength(name);
            // 14 units allow up to 7 CJK characters or 14 letters and digits.
            if (len <= 0 || len > 14)
            {
                return false;
            }
            Regex r = new Regex(regPlayerName);
            bool result = r.IsMatch(name);
            return result;
        }

        public static int GetGBKLength(string s)
        {
            int start = Convert.ToInt32("4e00", 16);
            int end = Convert.ToInt32("9fa5", 16);
            int count = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char word = s[i];
                // Two ideographs plus "ab" count as 6.
                if (true == (word >= start && word <= end))
                {
                    count += 2;//2个字节 
                }
                else
                {
                    count++;
                }
            }

            return count;
        }
        #region Common

        /// <summary>
        /// 获取通用输出目录
        /// </summary>
        /// <returns></returns>
        public static string GetCommonOutputDirectory()
        {
            // The application's base directory, not the working directory.
            return AppDomain.CurrentDomain.BaseDirectory;
        }
        #endregion
    }
}
