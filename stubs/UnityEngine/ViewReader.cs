// Stand-in for the Unity engine (plain replacement written from the callers' use): turns a view file (format in
// VIEWS.md) into a GameObject asset: its objects, their components (classes searched by name in all loaded
// assemblies) and the values of their fields, references to other objects of the view included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class ViewReader
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Read(string path)
        {
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
            List<Action> assignments = new List<Action>();
            GameObject root = null;
            GameObject current = null;
            Component component = null;
            int lineNumber = 0;
            Engine.BeginAssets();
            try
            {
                foreach (string raw in File.ReadAllLines(path))
                {
                    lineNumber++;
                    string line = raw.Trim();
                    string where = path + ":" + lineNumber;
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (line.StartsWith("object "))
                    {
                        List<string> words = new List<string>(line.Substring(7).Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
                        List<string> flags = new List<string>();
                        while (words.Count > 1 && IsFlag(words[words.Count - 1]))
                        {
                            flags.Insert(0, words[words.Count - 1]);
                            words.RemoveAt(words.Count - 1);
                        }
                        current = MakeObject(string.Join(" ", words), objects);
                        if (root == null)
                        {
                            root = current;
                        }
                        component = null;
                        foreach (string flag in flags)
                        {
                            if (flag == "inactive")
                            {
                                current.m_ActiveSelf = false;
                            }
                            else if (flag.StartsWith("layer="))
                            {
                                string layer = flag.Substring(6);
                                current.layer = int.TryParse(layer, out int n) ? n : LayerMask.NameToLayer(layer);
                            }
                            else
                            {
                                current.tag = flag.Substring(4);
                            }
                        }
                    }
                    else if (line.StartsWith("component "))
                    {
                        string className = line.Substring(10).Trim();
                        Type type = Engine.FindType(className);
                        component = current == null || type == null ? null : current.AddComponent(type);
                        if (component == null)
                        {
                            Debug.LogWarning(where + ": cannot add component " + className);
                        }
                    }
                    else if (line.Contains("="))
                    {
                        int eq = line.IndexOf('=');
                        string member = line.Substring(0, eq).Trim();
                        string value = line.Substring(eq + 1).Trim();
                        Component target = component;
                        if (target == null)
                        {
                            Debug.LogWarning(where + ": a value outside a component");
                            continue;
                        }
                        assignments.Add(() => Assign(target, member, value, objects, where));
                    }
                    else
                    {
                        Debug.LogWarning(where + ": cannot read line");
                    }
                }
                foreach (Action assign in assignments)
                {
                    assign();
                }
            }
            finally
            {
                Engine.EndAssets();
            }
            return root;
        }

        private static bool IsFlag(string word)
        {
            return word == "inactive" || word.StartsWith("layer=") || word.StartsWith("tag=");
        }

        private static GameObject MakeObject(string objectPath, Dictionary<string, GameObject> objects)
        {
            if (objects.TryGetValue(objectPath, out GameObject go))
            {
                return go;
            }
            int slash = objectPath.LastIndexOf('/');
            go = new GameObject(objectPath.Substring(slash + 1));
            if (slash > 0)
            {
                go.transform.SetParent(MakeObject(objectPath.Substring(0, slash), objects).transform, false);
            }
            objects[objectPath] = go;
            return go;
        }

        private static void Assign(Component target, string member, string text, Dictionary<string, GameObject> objects, string where)
        {
            try
            {
                if (target is Animation animation && member == "clips")
                {
                    foreach (string clip in (string[])Parse(text, typeof(string[]), objects))
                    {
                        string[] parts = clip.Split(':');
                        float length = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 0f;
                        AnimationClip c = new AnimationClip { name = parts[0], length = length };
                        for (int i = 2; i < parts.Length; i++)
                        {
                            c.events.Add((length, parts[i], null));
                        }
                        animation.AddClip(c, parts[0]);
                        if (animation.clip == null)
                        {
                            animation.clip = c;
                        }
                    }
                    return;
                }
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo field = t.GetField(member, Members | BindingFlags.DeclaredOnly);
                    if (field != null)
                    {
                        field.SetValue(target, Parse(text, field.FieldType, objects));
                        return;
                    }
                    PropertyInfo property = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(target, Parse(text, property.PropertyType, objects));
                        return;
                    }
                }
                Debug.LogWarning(string.Format("{0}: {1} has no member {2}", where, target.GetType().Name, member));
            }
            catch (Exception e)
            {
                Debug.LogWarning(string.Format("{0}: cannot set {1}: {2}", where, member, e.Message));
            }
        }

        /// <summary>A value of the given type from its text: "string", number, true/false, enum name, @path,
        /// (x, y[, z[, w]]), [a, b, ...] or {Field: value, ...}.</summary>
        private static object Parse(string text, Type type, Dictionary<string, GameObject> objects)
        {
            text = text.Trim();
            if (text == "null")
            {
                return null;
            }
            if (text.StartsWith("["))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<string> items = Split(text.Substring(1, text.Length - 2));
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Parse(items[i], element, objects), i);
                }
                if (type.IsArray)
                {
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in array)
                {
                    list.Add(item);
                }
                return list;
            }
            if (text.StartsWith("{"))
            {
                // A [Serializable] class: {Field: value, ...}
                object value = Activator.CreateInstance(type);
                foreach (string pair in Split(text.Substring(1, text.Length - 2)))
                {
                    int colon = pair.IndexOf(':');
                    FieldInfo field = type.GetField(pair.Substring(0, colon).Trim(), Members);
                    field.SetValue(value, Parse(pair.Substring(colon + 1), field.FieldType, objects));
                }
                return value;
            }
            if (text.StartsWith("@"))
            {
                GameObject go = objects[text.Substring(1)];
                if (type == typeof(GameObject) || type == typeof(Object))
                {
                    return go;
                }
                return go.GetComponent(type);
            }
            if (text.StartsWith("\""))
            {
                return JsonSerializer.Deserialize<string>(text);
            }
            if (text.StartsWith("("))
            {
                List<string> parts = Split(text.Substring(1, text.Length - 2));
                float[] n = parts.ConvertAll(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                float Get(int i, float otherwise) => i < n.Length ? n[i] : otherwise;
                if (type == typeof(Vector2))
                {
                    return new Vector2(Get(0, 0f), Get(1, 0f));
                }
                if (type == typeof(Vector4))
                {
                    return new Vector4(Get(0, 0f), Get(1, 0f), Get(2, 0f), Get(3, 0f));
                }
                if (type == typeof(Color))
                {
                    return new Color(Get(0, 0f), Get(1, 0f), Get(2, 0f), Get(3, 1f));
                }
                if (type == typeof(Quaternion))
                {
                    return Quaternion.Euler(Get(0, 0f), Get(1, 0f), Get(2, 0f));
                }
                return new Vector3(Get(0, 0f), Get(1, 0f), Get(2, 0f));
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(string))
            {
                return text;
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Splits a list on commas that are outside quotes, brackets and parentheses.</summary>
        private static List<string> Split(string text)
        {
            List<string> items = new List<string>();
            int depth = 0;
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"' && (i == 0 || text[i - 1] != '\\'))
                {
                    quoted = !quoted;
                }
                else if (!quoted && (c == '[' || c == '(' || c == '{'))
                {
                    depth++;
                }
                else if (!quoted && (c == ']' || c == ')' || c == '}'))
                {
                    depth--;
                }
                else if (!quoted && depth == 0 && c == ',')
                {
                    items.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (text.Trim().Length > 0)
            {
                items.Add(text.Substring(start).Trim());
            }
            return items;
        }
    }
}
