using System.Collections.Generic;
using System.Reflection;
using SolriVio.Base;

namespace SolriVio.Tests
{
    /// <summary>
    /// ConfigManager keeps one table per name for the whole process, as the program loads each once.
    /// Tests that need their own rows replace the table here before the program's code reads it.
    /// </summary>
    internal static class TestConfig
    {
        public static void Use(string name, string json)
        {
            foreach (string field in new[] { "configs", "nameToContent" })
            {
                var dict = (System.Collections.IDictionary)typeof(ConfigManager)
                    .GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ConfigManager.Instance);
                dict.Remove(name);
            }
            ConfigManager.Instance.CacheConfigContent(name, json);
        }
    }
}
