/*
 * Stores named configuration objects built from JSON text. The text is either parsed at once from
 * files or cached raw and parsed on first request. The singleton's constructor scans loaded
 * assemblies for ConfigClassAttribute and fills two mirror maps between names and types, which
 * decide whether JSON is deserialized into a registered type or left untyped. Cached text waits in
 * nameToContent until ParseConfig or GetConfig turns it into an entry of configs and drops the
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using System.Reflection;

namespace SolriVio.Base
{
    /// <summary>
    /// With no arguments the marked class registers under its own name and type; otherwise Name and
    /// ClassType are used as given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigClassAttribute : Attribute
    {
        public string Name { get; set; }
        public Type ClassType { get; set; }

        public ConfigClassAttribute()
        {
            this.Name = null;
            this.ClassType = null;
        }

        public ConfigClassAttribute(string name, Type type)
        {
            this.Name = name;
            this.ClassType = type;
        }
    }

    public sealed class ConfigManager
    {
        /// <summary>
        /// Built by the static initializer, so the constructor's assembly scan only sees assemblies
        /// loaded when Instance is first touched.
        /// </summary>
        private static readonly ConfigManager instance = new ConfigManager();


        private Dictionary<string, object> configs = null;
        /// <summary>
        /// An entry here means parsing is still pending; it is removed once parsed.
        /// </summary>
        private Dictionary<string, string> nameToContent = null;
        private Dictionary<string, Type> nameToType = null;
        private Dictionary<Type, string> typeToName = null;

        public static ConfigManager Instance
        {
            get
            {
                return instance;
            }
        }

        private ConfigManager()
        {
            configs = new Dictionary<string, object>();
            nameToContent = new Dictionary<string, string>();
            nameToType = new Dictionary<string, Type>();
            typeToName = new Dictionary<Type, string>();
            RegisterAllConfigType();
        }

        /// <summary>
        /// 将读取到的文件内容先缓存起来，并且不进行解析
        /// </summary>
        public void CacheConfigContent(string name, string content)
        {
            // The first cached text for a name wins until it is parsed and removed.
            if (!nameToContent.ContainsKey(name))
            {
                nameToContent.Add(name, content);
            }
        }

        /// <summary>
        /// 解析类型为T的配置所对应的Json字符串，并加载到ConfigManager的配置表中
        /// </summary>
        public void ParseConfig<T>()
        {
            Type cType = typeof(T);
            // Returns quietly if T is unregistered or nothing is cached for it.
            if (!typeToName.ContainsKey(cType))
            {
                return;
            }

            string cName = typeToName[cType];
            if (!nameToContent.ContainsKey(cName))
            {
                return;
            }

            this.ParseConfig(cName, nameToContent[cName]);
        }

        /// <summary>
        /// 解析每个conf,并加载到ConfigManager的配置表中
        /// </summary>
        public void ParseConfig(string name, string content)
        {
            object obj = null;
            if (nameToType.ContainsKey(name))
            {
                // Registered names deserialize into their target type; other names get JsonFx's
                // untyped result.
                obj = JsonReader.Deserialize(content, nameToType[name]);
            }
            else
            {
                obj = JsonReader.Deserialize(content);
            }

            this.configs[name] = obj;
            // Dropping the text keeps GetConfig from parsing it again.
            nameToContent.Remove(name);
        }

        /// <summary>
        /// 读取并解析json文本
        /// </summary>
        /// <param name="filePath"></param>
        public void LoadConfig(string filePath)
        {
            // The config name is the bare file name, e.g. "conf/Item.json" becomes "Item", so it
            // must match a registered name for typed parsing.
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            using (StreamReader sr = new StreamReader(filePath))
            {
                string fileContents = sr.ReadToEnd();
                this.ParseConfig(fileName, fileContents);
            }
        }

        /// <summary>
        /// 读取并解析文件夹下所有的json格式的文本
        /// </summary>
        /// <param name="fileDirectory"></param>
        public void LoadConfigInPath(string fileDirectory)
        {
            if (!Directory.Exists(fileDirectory))
            {
                return;
            }

            // Only files directly in the folder are read, and each is parsed at once, replacing
            // same-named configs.
            string[] files = Directory.GetFiles(fileDirectory, "*.json");
            foreach (var file in files)
            {
                LoadConfig(file);
            }
        }

        /// <summary>
        /// 可以通过类型读取配置
        /// </summary>
        public T GetConfig<T>() where T : class
        {
            Type type = typeof(T);

            if (!typeToName.ContainsKey(type))
            {
                return null;
            }

            string configName = typeToName[type];
            // The cast throws if the stored object is not a T, e.g. when the registered ClassType
            // differs from T.
            return (T)GetConfig(configName);
        }

        public object GetConfig(string name)
        {
            // Parsing pending text here is what makes CacheConfigContent lazy; unknown names give
            // null.
            if (nameToContent.ContainsKey(name))
            {
                ParseConfig(name, nameToContent[name]);
            }

            if (!configs.ContainsKey(name))
            {
                return null;
            }

            return configs[name];
        }

        private void RegisterAllConfigType()
        {
            var app = AppDomain.CurrentDomain;
            var assemblies = app.GetAssemblies(); 
            foreach (var assem in assemblies)
            {
                foreach (var type in assem.GetTypes())
                {
                    var attributes = System.Attribute.GetCustomAttribute(type, typeof(ConfigClassAttribute)) as ConfigClassAttribute;
                    if (null == attributes)
                    {
                        continue;
                    }
                  
                    // The attribute's Name and ClassType are registered as given, even if they
                    // name a type other than the annotated one.
                    if (attributes.ClassType == null && attributes.Name == null)
                    {
                        RegisterConfigType(type.Name, type);
                    }
                    else
                    {
                        RegisterConfigType(attributes.Name, attributes.ClassType);
                    }
                }
            }
        }

        private void RegisterConfigType(string name, Type type)
        {
            // Indexers overwrite, so a later registration replaces the earlier mapping in each
            // direction.
            nameToType[name] = type;
            typeToName[type] = name;
        }
    }
}
