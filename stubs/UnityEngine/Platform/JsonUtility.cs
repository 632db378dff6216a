// Stand-in for UnityEngine.JsonUtility and ISerializationCallbackReceiver (Unity engine), on Newtonsoft.Json set to
// Unity's serializer rules: fields only (public ones and [SerializeField] ones, not static, readonly or
// [NonSerialized]), of primitive, string, enum (as int), [Serializable] class or struct types, and List<T> or T[] of
// those; no properties, no dictionaries, no UnityEngine.Object references; names matched case-sensitively; a null
// string, list or nested class is written as "", [] or a default instance; OnBeforeSerialize and OnAfterDeserialize
// are called.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        internal static object FromJson(string json, Type type)
        {
            try { return JsonConvert.DeserializeObject(json, type, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Creates an object the way the serializer does: through its parameterless constructor, or without any
        // constructor when it has none.
        internal static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    // Decides which types are objects and which fields they write, following Unity's serializer.
    sealed class UnityContractResolver : DefaultContractResolver
    {
        static bool IsList(Type type)
        {
            return type.IsArray && type.GetArrayRank() == 1
                || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static Type ElementType(Type type) { return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0]; }

        static bool IsFramework(Type type)
        {
            return type.Assembly == typeof(object).Assembly || (type.Namespace ?? "").StartsWith("System");
        }

        // Whether a field of this type is written.
        internal static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            if (type == typeof(string) || type.IsEnum) return true;
            if (IsList(type))
            {
                var element = ElementType(type);
                return !IsList(element) && IsSerializable(element);
            }
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || IsFramework(type)) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsWritten(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializable(field.FieldType);
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            if (objectType.IsPrimitive || objectType.IsEnum || IsList(objectType) || IsFramework(objectType))
                return base.CreateContract(objectType);
            return CreateObjectContract(objectType);
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            contract.Converter = ObjectReader.Instance;
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
            return contract;
        }

        // The fields of the type and its base types, base fields first.
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            var properties = new List<JsonProperty>();
            var names = new HashSet<string>();
            foreach (var t in chain)
                foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsWritten(field) || !names.Add(field.Name)) continue;
                    var property = CreateProperty(field, memberSerialization);
                    property.PropertyName = field.Name;
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.ValueProvider = new DefaultingValueProvider(property.ValueProvider, field.FieldType);
                    properties.Add(property);
                }
            return properties;
        }

        // Reads a field's value; a null string, list or nested object reads as "", an empty list or a default instance.
        sealed class DefaultingValueProvider : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            internal DefaultingValueProvider(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public object GetValue(object target)
            {
                var value = inner.GetValue(target);
                if (value != null) return value;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                return JsonUtility.Create(type);
            }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }
        }

        // Reads an object: the fields whose names match exactly are set, the others keep what the constructor gave
        // them; then OnAfterDeserialize is called. Writing is left to the contract.
        sealed class ObjectReader : JsonConverter
        {
            internal static readonly ObjectReader Instance = new ObjectReader();

            public override bool CanWrite { get { return false; } }

            public override bool CanConvert(Type objectType) { return true; }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return objectType.IsValueType ? Activator.CreateInstance(objectType) : null;
                var json = JObject.Load(reader);
                var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(objectType);
                var target = JsonUtility.Create(objectType);
                foreach (var member in json.Properties())
                {
                    if (member.Value.Type == JTokenType.Null) continue;
                    foreach (var property in contract.Properties)
                        if (property.PropertyName == member.Name)
                        {
                            property.ValueProvider.SetValue(target, member.Value.ToObject(property.PropertyType, serializer));
                            break;
                        }
                }
                if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
                return target;
            }
        }
    }
}
