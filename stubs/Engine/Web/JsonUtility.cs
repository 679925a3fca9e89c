// Stand-in for Unity's engine: JsonUtility (Unity's field rules, handed on to Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return string.Empty;
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(sw)) Serializer.Serialize(writer, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            // A MonoBehaviour or ScriptableObject type, or a top-level JSON array, is not refused
            // here, while Unity's FromJson throws an ArgumentException for each.
            try { return Serializer.Deserialize<T>(new JsonTextReader(new StringReader(json))); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            try { Serializer.Populate(new JsonTextReader(new StringReader(json)), objectToOverwrite); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace, // a read field is replaced, never appended to
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            FloatFormatHandling = FloatFormatHandling.Symbol,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        });

        // Unity's rules: instance fields that are public or [SerializeField], not [NonSerialized], readonly or const,
        // of a type Unity serializes; base classes' fields too (up to the engine's own classes); no properties.
        class UnityContractResolver : DefaultContractResolver
        {
            public UnityContractResolver() { IgnoreSerializableAttribute = true; IgnoreSerializableInterface = true; }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && (t == objectType || !IsEngineType(t)); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
                            && IsSerializableFieldType(f.FieldType))
                            members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                // Json.NET attributes mean nothing to JsonUtility.
                p.PropertyName = member.Name;
                p.Ignored = false;
                p.Readable = p.Writable = true;
                p.Converter = null;
                p.NullValueHandling = null;
                p.DefaultValueHandling = null;
                var type = ((FieldInfo)member).FieldType;
                p.ValueProvider = new NoNullValueProvider(p.ValueProvider, type);
                return p;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // A serializable class or struct is always written as an object of its fields.
                if (!objectType.IsPrimitive && !objectType.IsEnum && !objectType.IsArray && !objectType.IsGenericType
                    && objectType.Assembly != typeof(object).Assembly)
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableFieldType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (IsList(t)) return IsElementType(t.GetGenericArguments()[0]);
            return IsElementType(t);
        }

        static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray || IsList(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (typeof(Object).IsAssignableFrom(t)) return false; // references to engine objects are not written here
            if (t.IsGenericType || t.Assembly == typeof(object).Assembly) return false; // DateTime, decimal, ... are not Unity's
            if (IsEngineType(t)) return t.IsValueType; // Vector3, Color, Quaternion, ...
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Unity writes no null strings or lists: a null string is "", a null array or list is empty.
        class NoNullValueProvider : IValueProvider
        {
            readonly IValueProvider inner; readonly Type type;
            public NoNullValueProvider(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) { inner.SetValue(target, value); }
            public object GetValue(object target)
            {
                var v = inner.GetValue(target);
                if (v != null || type.IsValueType) return v;
                if (type == typeof(string)) return string.Empty;
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (IsList(type)) return Activator.CreateInstance(type);
                return null;
            }
        }
    }
}
