/*
 * Filters banned words out of text. CacheConfig must run first to keep the config text. Init then
 * splits that text into lines on a background thread and passes them to the inherited
 * initPatterns. After that, ReplaceBanWord replaces every match of each regex in banWordRegexList
 * with "***". Until the thread sets initialized, ReplaceBanWord returns its input unchanged.
 */
using System;
using SolriVio.Base;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class BanWordCore : BaseBanWordCore
    {
        private const string replaceWord = "***";
        private string text;
        private bool initialized;
        private bool initializing;

        // 实例化单例
        private static readonly BanWordCore instance = new BanWordCore();
        public static BanWordCore Instance
        {
            get
            {
                return instance;
            }
        }

        public bool IsReady
        {
            get
            {
                return initialized;
            }
        }

        // 缓存配置
        public void CacheConfig(TextAsset config)
        {
            text = config.text;
        }

        // 初始化
        public void Init()
        {
            // A second Init call is ignored while the parsing thread is still running or after it
            // has finished.
            if (initialized || initializing)
            {
                return;
            }

            // If Init runs before CacheConfig, it returns without setting initializing, so it can
            // be called again later.
            if (text == null)
            {
                return;
            }

            initializing = true;

            // 初始化需要一段时间，放在一个新线程
            try
            {
                Thread thread = new Thread(() =>
                {
                    // Carriage returns are removed so that CRLF text splits cleanly on '\n'; for
                    // example "a\r\nb" gives ["a", "b"].
                    text = text.Replace("\r", string.Empty);
                    string[] array = text.Split('\n');
                    initPatterns(array);
                    initialized = true;
                    initializing = false;
                    // initialized is set before text is dropped, so a later Init returns at the
                    // first guard and never reaches a null text.
                    text = null;
                });
                thread.Start();
            }
            catch (Exception ex)
            {
                OlympusDebug.LogError("BanWord", ex);
            }
        }

        // 过滤敏感词
        public string ReplaceBanWord(string word)
        {
            if (!IsReady)
            {
                return word;
            }

            if (banWordRegexList == null)
            {
                return word;
            }

            // Each regex works on the output of the one before it, in list order.
            foreach (Regex regex in banWordRegexList)
            {
                word = regex.Replace(word, replaceWord);
            }

            return word;
        }
    }
}
