// Stand-in for UnityEngine's PlayerPrefs and JsonUtility (engine not available here).
// PlayerPrefs live in <Application.persistentDataPath>/PlayerPrefs.json (one JSON object: ints as JSON
// integers, floats as JSON numbers with a fraction, strings as strings), written on every change.
// JsonUtility hands on to Newtonsoft.Json with Unity's rules: the serialized fields (public or
// [SerializeField], not [NonSerialized]) and no properties; UnityEngine.Object fields are not written by
// value; a value of the wrong JSON type is skipped and unknown names are ignored; malformed JSON throws;
// a serialized field left null is filled as Unity fills it (Serializer.FillDefaults).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value
                            : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
                return s_Values;
            }
        }

        /// <summary>
        /// Rewrites the whole file on every Set. Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void DeleteAll()
        {
            Values.Clear();
            // Deletes the file right away, whereas Unity writes the deletion when it saves.
            File.Delete(FilePath);
        }
    }

    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // UnityEngine.Object fields, and arrays or lists of them, are left out entirely.
                // Unity's JsonUtility writes such references as an instanceID instead.
                return Serializer.SerializedFields(objectType).Where(f => !IsObjectReference(f.FieldType)).Cast<MemberInfo>().ToList();
            }
            static bool IsObjectReference(Type t)
            {
                var e = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;
                return typeof(Object).IsAssignableFrom(e);
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.OnDeserializedCallbacks.Add((o, ctx) => Serializer.FillDefaults(o));
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }

        static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (sender, e) => e.ErrorContext.Handled = true,
        });

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                s_Serializer.Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return Parse(json).ToObject(type, s_Serializer);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using (var r = Parse(json).CreateReader()) s_Serializer.Populate(r, objectToOverwrite);
        }

        /// <summary>Malformed JSON fails as in Unity, before the lenient field-by-field read.</summary>
        static JToken Parse(string json)
        {
            try { return JToken.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }
}
