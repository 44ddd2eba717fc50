// Stand-in for the engine's JsonUtility (UnityEngine): reads and writes public and [SerializeField] fields by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            JsonObject node = WriteObject(obj, 0);
            JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = prettyPrint, IndentSize = 4 };
            return node.ToJsonString(options);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            }
            object target = Cloner.Create(type);
            ReadObject(Parse(json), target, 0);
            return target;
        }

        private static JsonObject Parse(string json)
        {
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            JsonObject obj = node as JsonObject;
            if (obj == null)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return obj;
        }

        // ---- which fields ----

        private static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (Cloner.IsEngineType(t) && typeof(Object).IsAssignableFrom(t))
                {
                    break;
                }
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                bool engine = Cloner.IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Cloner.Flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
                    {
                        continue;
                    }
                    if (f.IsPublic || (!engine && f.IsDefined(typeof(SerializeField), true)))
                    {
                        if (IsSupported(f.FieldType))
                        {
                            fields.Add(f);
                        }
                    }
                }
            }
            return fields;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsValueType && Cloner.IsEngineType(t))
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static bool IsSupported(Type t)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && IsSupported(element);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsComposite(t);
        }

        // ---- writing ----

        private static JsonObject WriteObject(object obj, int depth)
        {
            JsonObject node = new JsonObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                node[f.Name] = WriteValue(f.GetValue(obj), f.FieldType, depth + 1);
            }
            return node;
        }

        private static JsonNode WriteValue(object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                return JsonValue.Create((string)value ?? "");
            }
            if (type.IsEnum)
            {
                return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool))
            {
                return JsonValue.Create((bool)value);
            }
            if (type == typeof(float))
            {
                return JsonValue.Create((float)value);
            }
            if (type == typeof(double))
            {
                return JsonValue.Create((double)value);
            }
            if (type == typeof(ulong))
            {
                return JsonValue.Create((ulong)value);
            }
            if (type == typeof(char))
            {
                return JsonValue.Create((int)(char)value);
            }
            if (type.IsPrimitive)
            {
                return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                JsonObject reference = new JsonObject();
                reference["instanceID"] = Object.IsNull(o) ? 0 : o.GetInstanceID();
                return reference;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                JsonArray array = new JsonArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        array.Add(WriteValue(item, element, depth + 1));
                    }
                }
                return array;
            }
            if (depth > MaxDepth)
            {
                return new JsonObject();
            }
            return WriteObject(value ?? Cloner.Create(type), depth);
        }

        // ---- reading ----

        private static void ReadObject(JsonObject node, object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonNode value;
                if (node.TryGetPropertyValue(f.Name, out value))
                {
                    bool ok;
                    object result = ReadValue(value, f.FieldType, f.GetValue(target), depth + 1, out ok);
                    if (ok)
                    {
                        f.SetValue(target, result);
                    }
                }
            }
        }

        private static object ReadValue(JsonNode node, Type type, object existing, int depth, out bool ok)
        {
            ok = true;
            if (node == null)
            {
                ok = !type.IsValueType;
                return type == typeof(string) ? null : existing;
            }
            JsonValueKind kind = node.GetValueKind();
            try
            {
                if (type == typeof(string))
                {
                    ok = kind == JsonValueKind.String;
                    return ok ? node.GetValue<string>() : existing;
                }
                if (type == typeof(bool))
                {
                    ok = kind == JsonValueKind.True || kind == JsonValueKind.False;
                    return ok ? node.GetValue<bool>() : existing;
                }
                if (type.IsEnum)
                {
                    if (kind == JsonValueKind.String)
                    {
                        return Enum.Parse(type, node.GetValue<string>());
                    }
                    ok = kind == JsonValueKind.Number;
                    return ok ? Enum.ToObject(type, node.GetValue<JsonElement>().GetInt64()) : existing;
                }
                if (type.IsPrimitive)
                {
                    ok = kind == JsonValueKind.Number;
                    if (!ok)
                    {
                        return existing;
                    }
                    JsonElement e = node.GetValue<JsonElement>();
                    if (type == typeof(float) || type == typeof(double))
                    {
                        return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
                    }
                    if (type == typeof(ulong))
                    {
                        return e.GetUInt64();
                    }
                    if (type == typeof(char))
                    {
                        return (char)e.GetInt32();
                    }
                    return Convert.ChangeType(e.GetInt64(), type, CultureInfo.InvariantCulture);
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    JsonObject reference = node as JsonObject;
                    JsonNode idNode;
                    if (reference == null || !reference.TryGetPropertyValue("instanceID", out idNode) || idNode == null)
                    {
                        return null;
                    }
                    int id = idNode.GetValue<int>();
                    foreach (Object o in Object.AllLive<Object>())
                    {
                        if (o.GetInstanceID() == id && type.IsInstanceOfType(o))
                        {
                            return o;
                        }
                    }
                    return null;
                }
                Type element = ElementType(type);
                if (element != null)
                {
                    JsonArray array = node as JsonArray;
                    ok = array != null;
                    if (!ok)
                    {
                        return existing;
                    }
                    IList list = type.IsArray ? Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < array.Count; i++)
                    {
                        bool itemOk;
                        object item = ReadValue(array[i], element, element.IsValueType ? Activator.CreateInstance(element) : null, depth + 1, out itemOk);
                        if (type.IsArray)
                        {
                            list[i] = item;
                        }
                        else
                        {
                            list.Add(item);
                        }
                    }
                    return list;
                }
                JsonObject obj = node as JsonObject;
                ok = obj != null && depth <= MaxDepth;
                if (!ok)
                {
                    return existing;
                }
                object target = existing ?? Cloner.Create(type);
                ReadObject(obj, target, depth);
                return target;
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is OverflowException || e is ArgumentException)
            {
                ok = false;
                return existing;
            }
        }
    }
}
