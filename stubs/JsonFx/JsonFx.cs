// Replacement for the JsonFx library (JsonFx.Json.JsonReader / JsonWriter), which cannot be had here.
// Only the members the parts call. Parsing and writing are handed on to System.Text.Json; this file
// only maps the parsed tree onto the shapes the callers cast to: Dictionary<string,object> for
// objects, typed arrays (Dictionary<string,object>[] for an array of objects), Int32 for integers
// that fit, and for a requested type its public fields and properties, private setters and enum
// names included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace JsonFx
{
}

namespace JsonFx.Json
{
    public static class JsonReader
    {
        public static object Deserialize(string value)
        {
            using (JsonDocument doc = JsonDocument.Parse(value, Options))
            {
                return ToObject(doc.RootElement);
            }
        }

        public static object Deserialize(string value, Type type)
        {
            using (JsonDocument doc = JsonDocument.Parse(value, Options))
            {
                return ToType(doc.RootElement, type);
            }
        }

        public static T Deserialize<T>(string value)
        {
            return (T)Deserialize(value, typeof(T));
        }

        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        private static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject())
                        dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var items = e.EnumerateArray().Select(ToObject).ToList();
                    Type common = items.Count == 0 ? typeof(object) : items[0]?.GetType();
                    if (common == null || items.Any(i => i == null || i.GetType() != common))
                        common = typeof(object);
                    Array arr = Array.CreateInstance(common, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        arr.SetValue(items[i], i);
                    return arr;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int n)) return n;
                    if (e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static object ToType(JsonElement e, Type type)
        {
            if (type == typeof(object))
                return ToObject(e);
            if (e.ValueKind == JsonValueKind.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
                return ToType(e, nullable);
            if (type == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                    return Enum.Parse(type, e.GetString(), true);
                return Enum.ToObject(type, e.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
                    return Convert.ChangeType(e.GetBoolean(), type);
                if (e.ValueKind == JsonValueKind.String)
                    return Convert.ChangeType(e.GetString(), type, System.Globalization.CultureInfo.InvariantCulture);
                return Convert.ChangeType(e.GetDouble(), type);
            }
            if (type.IsArray)
            {
                Type elem = type.GetElementType();
                var list = e.EnumerateArray().ToList();
                Array arr = Array.CreateInstance(elem, list.Count);
                for (int i = 0; i < list.Count; i++)
                    arr.SetValue(ToType(list[i], elem), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray())
                    list.Add(ToType(item, elem));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] args = type.GetGenericArguments();
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (var p in e.EnumerateObject())
                {
                    object key = args[0].IsEnum ? Enum.Parse(args[0], p.Name, true)
                        : Convert.ChangeType(p.Name, args[0], System.Globalization.CultureInfo.InvariantCulture);
                    dict[key] = ToType(p.Value, args[1]);
                }
                return dict;
            }
            object obj = Activator.CreateInstance(type, true);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;
            foreach (var p in e.EnumerateObject())
            {
                PropertyInfo prop = type.GetProperty(p.Name, flags);
                if (prop != null && prop.GetSetMethod(true) != null)
                {
                    prop.SetValue(obj, ToType(p.Value, prop.PropertyType));
                    continue;
                }
                FieldInfo field = type.GetField(p.Name, flags);
                if (field != null)
                    field.SetValue(obj, ToType(p.Value, field.FieldType));
            }
            return obj;
        }
    }

    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(),
                new JsonSerializerOptions { IncludeFields = true });
        }
    }
}
