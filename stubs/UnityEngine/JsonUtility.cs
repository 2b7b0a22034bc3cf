// Stand-in for the Unity engine (not Unity): JsonUtility with Unity's rules. Public and [SerializeField] fields of
// [Serializable] types, lists and arrays, Vector/Color as plain structs, no dictionaries or properties,
// ISerializationCallbackReceiver honoured, missing keys keep the defaults, strings and nested objects never null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Writing turns an object's serialized fields into a Newtonsoft JObject, after
    /// OnBeforeSerialize runs. Enums and integers become numbers, floats use round-trip text, null
    /// strings become empty, and UnityEngine.Object references become an instanceID object. Reading
    /// parses the text and fills fields that have matching keys into an existing or newly created
    /// object, recursing into nested objects, lists and arrays, then calls OnAfterDeserialize.
    /// Object reference fields are never read from the JSON and keep their current value.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsArray || obj is IList) return "{}";
            return WriteFields(obj).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object obj = typeof(Object).IsAssignableFrom(type) ? throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'") : Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JToken token;
            try { token = JToken.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (token is JObject o) Fill(objectToOverwrite, o);
        }

        #region Writing
        static JToken Write(object v, Type declared)
        {
            if (declared == typeof(string)) return new JValue((string)v ?? "");
            if (declared.IsEnum) return new JValue(Convert.ToInt64(v));
            if (declared == typeof(bool)) return new JValue((bool)v);
            if (declared == typeof(float)) return new JRaw(((float)v).ToString("R", CultureInfo.InvariantCulture));
            if (declared == typeof(double)) return new JRaw(((double)v).ToString("R", CultureInfo.InvariantCulture));
            if (declared.IsPrimitive) return new JValue(Convert.ToInt64(v));
            if (typeof(Object).IsAssignableFrom(declared)) return new JObject { ["instanceID"] = v is Object uo ? uo.GetInstanceID() : 0 };
            if (ElementType(declared) is Type et)
            {
                var arr = new JArray();
                if (v != null) foreach (object e in (IEnumerable)v) arr.Add(Write(e, et));
                return arr;
            }
            return WriteFields(v ?? Activator.CreateInstance(declared, true));
        }

        static JObject WriteFields(object v)
        {
            if (v is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            var o = new JObject();
            foreach (var f in Engine.SerializedFields(v.GetType()))
                if (Engine.IsSerializableType(f.FieldType)) o[f.Name] = Write(f.GetValue(v), f.FieldType);
            return o;
        }

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        #endregion

        #region Reading
        static void Fill(object target, JObject o)
        {
            foreach (var f in Engine.SerializedFields(target.GetType()))
            {
                if (!Engine.IsSerializableType(f.FieldType)) continue;
                if (o.TryGetValue(f.Name, out JToken token)) f.SetValue(target, Read(token, f.FieldType, f.GetValue(target)));
                else if (f.FieldType == typeof(string) && f.GetValue(target) == null) f.SetValue(target, "");
                else if (f.GetValue(target) == null && NeedsInstance(f.FieldType)) f.SetValue(target, Read(new JObject(), f.FieldType, null));
            }
            if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }

        static bool NeedsInstance(Type t) => !typeof(Object).IsAssignableFrom(t) && (ElementType(t) != null || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false));

        static object Read(JToken token, Type t, object existing)
        {
            if (t == typeof(string)) return token.Type == JTokenType.Null || token is JContainer ? "" : token.ToString();
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            if (t.IsEnum) return token.Type == JTokenType.Integer ? Enum.ToObject(t, token.Value<long>()) : existing;
            if (t.IsPrimitive)
            {
                if (!(token is JValue jv) || jv.Value == null) return existing;
                try { return t == typeof(bool) ? (object)(jv.Type == JTokenType.Boolean ? jv.Value<bool>() : Convert.ToDouble(jv.Value, CultureInfo.InvariantCulture) != 0) : Convert.ChangeType(jv.Value is string s ? double.Parse(s, CultureInfo.InvariantCulture) : jv.Value, t, CultureInfo.InvariantCulture); }
                catch (FormatException) { return existing; }
            }
            if (ElementType(t) is Type et)
            {
                var items = token is JArray a ? a.Select(e => Read(e, et, null)).ToList() : new List<object>();
                if (t.IsArray) { var arr = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); return arr; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in items) list.Add(e);
                return list;
            }
            object obj = existing ?? Activator.CreateInstance(t, true);
            if (token is JObject o) Fill(obj, o);
            return obj;
        }
        #endregion
    }
}
