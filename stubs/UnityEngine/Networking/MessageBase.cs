// Stand-in for UnityEngine.Networking.MessageBase (UNet): a message that writes itself to a NetworkWriter and
// reads itself back. In Unity the weaver writes Serialize/Deserialize for a message class that declares none;
// here the base does that work: it goes through the public instance fields in declaration order (base class
// first) and writes int, string and Color fields and enums (as int) directly, and any other type through the
// project's weaver output, Unity.GeneratedNetworkCode._Write<Type>_None / _Read<Type>_None.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
            foreach (var field in Fields(GetType())) WriteValue(writer, field.FieldType, field.GetValue(this));
        }

        public virtual void Deserialize(NetworkReader reader)
        {
            foreach (var field in Fields(GetType())) field.SetValue(this, ReadValue(reader, field.FieldType));
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(MessageBase); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken));
        }

        static void WriteValue(NetworkWriter writer, Type type, object value)
        {
            if (type == typeof(int)) writer.Write((int)value);
            else if (type.IsEnum) writer.Write(Convert.ToInt32(value));
            else if (type == typeof(string)) writer.Write((string)value);
            else if (type == typeof(Color)) writer.Write((Color)value);
            else Generated(type, "_Write").Invoke(null, new[] { writer, value });
        }

        static object ReadValue(NetworkReader reader, Type type)
        {
            if (type == typeof(int)) return reader.ReadInt32();
            if (type.IsEnum) return Enum.ToObject(type, reader.ReadInt32());
            if (type == typeof(string)) return reader.ReadString();
            if (type == typeof(Color)) return reader.ReadColor();
            return Generated(type, "_Read").Invoke(null, new object[] { reader });
        }

        static MethodInfo Generated(Type type, string prefix)
        {
            var code = type.Assembly.GetType("Unity.GeneratedNetworkCode");
            var method = code?.GetMethod(prefix + type.Name + "_None", BindingFlags.Public | BindingFlags.Static);
            if (method == null) throw new NotSupportedException("MessageBase: no network serializer for field type " + type.FullName);
            return method;
        }
    }
}
