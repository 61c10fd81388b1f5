using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using SolriVio.Base;
using Xunit;

namespace SolriVio.Tests
{
    /// <summary>
    /// The config tables in StreamingAssets/ConfigFiles go through ConfigManager as Initializer
    /// hands them on: FamilyName, GivenName and BanWords aside, every file is cached by its name and
    /// parsed on lookup into the type its [ConfigClass] registers.
    /// </summary>
    public class ConfigFilesTests
    {
        private static readonly string[] textAssets = { "FamilyName", "GivenName", "BanWords" };

        private static string configDir()
        {
            return TestConfig.Dir;
        }

        private static Dictionary<string, Type> registeredConfigs()
        {
            var result = new Dictionary<string, Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("SolriVio")))
            {
                foreach (Type type in assembly.GetTypes())
                {
                    var attr = type.GetCustomAttribute<ConfigClassAttribute>();
                    if (attr != null) result[attr.Name ?? type.Name] = attr.ClassType ?? type;
                }
            }
            return result;
        }

        [Fact]
        public void EveryConfigFileParsesIntoItsRegisteredType()
        {
            Dictionary<string, string> files = Directory.GetFiles(configDir())
                .ToDictionary(f => Path.GetFileNameWithoutExtension(f), f => File.ReadAllText(f));
            // ConfigManager registers the config classes of the assemblies loaded when it is made, as
            // Unity has every script assembly loaded from the start. A manager of its own: other
            // tests put their own rows into the process-wide one.
            foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "SolriVio*.dll"))
            {
                Assembly.Load(AssemblyName.GetAssemblyName(dll));
            }
            var manager = (ConfigManager)Activator.CreateInstance(typeof(ConfigManager), true);
            foreach (var file in files.Where(f => !textAssets.Contains(f.Key)))
            {
                manager.CacheConfigContent(file.Key, file.Value);
            }

            Dictionary<string, Type> registered = registeredConfigs();
            Assert.Contains("Common", registered.Keys);
            foreach (var config in registered)
            {
                Assert.True(files.ContainsKey(config.Key), "no file for config " + config.Key);
                object parsed = manager.GetConfig(config.Key);
                Assert.IsType(config.Value, parsed);
                assertBinds(config.Key, JsonDocument.Parse(files[config.Key]).RootElement, config.Value);
            }

            // Read by name with no config class (005 AnimationClipResource, CombatUtilityClient).
            Assert.IsType<Dictionary<string, object>>(manager.GetConfig("CharacterAnimations"));
            Assert.NotEmpty(Assert.IsType<Dictionary<string, object>[]>(manager.GetConfig("BaseBoneOffsets")));
            Assert.NotEmpty(Assert.IsType<Dictionary<string, object>[]>(manager.GetConfig("BackBoneOffsets")));

            // CreateCharacterName and BanWordCore split these on newlines: an empty entry would be a
            // blank random name or a ban word that masks every text.
            foreach (string name in textAssets)
            {
                Assert.DoesNotContain(string.Empty, files[name].Replace("\r", string.Empty).Split('\n'));
            }
        }

        /// <summary>
        /// A JSON property that names no member of the class is dropped by the reader and leaves
        /// the member at its default, so every property must bind.
        /// </summary>
        private static void assertBinds(string path, JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Array && type != typeof(object))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
                foreach (JsonElement item in e.EnumerateArray()) assertBinds(path + "[]", item, element);
                return;
            }
            if (e.ValueKind != JsonValueKind.Object || type == typeof(object) || typeof(IDictionary).IsAssignableFrom(type))
            {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;
            foreach (JsonProperty p in e.EnumerateObject())
            {
                PropertyInfo prop = type.GetProperty(p.Name, flags);
                FieldInfo field = type.GetField(p.Name, flags);
                Type memberType = prop != null && prop.GetSetMethod(true) != null ? prop.PropertyType : field?.FieldType;
                Assert.True(memberType != null, path + "." + p.Name + " binds to no member of " + type.Name);
                assertBinds(path + "." + p.Name, p.Value, memberType);
            }
        }
    }
}
