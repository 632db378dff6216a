// Part of the UNet stand-in: the messages between a server and its clients and how a call's arguments travel.
// A message is its kind (one byte) and then its fields. Arguments are written by their parameter's type: numbers,
// bools, strings, enums, Vector3, Quaternion, Color and NetworkInstanceId as themselves, any other class as its
// JSON (so the receiver gets a copy, never the sender's object).
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine.Networking
{
    internal static class Wire
    {
        // Server to client.
        internal const byte Spawn = 1, Destroy = 2, Rpc = 3, NotReady = 4, Pong = 5;
        // Client to server.
        internal const byte Ready = 10, AddPlayer = 11, Command = 12, Ping = 13;

        // A message is handled as Unity handles a script's message: an exception is logged and the next one goes on.
        internal static void Guard(Action handle)
        {
            try { handle(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        internal static byte[] Message(byte kind, Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream, Encoding.UTF8))
            {
                w.Write(kind);
                write?.Invoke(w);
            }
            return stream.ToArray();
        }

        internal static BinaryReader Reader(byte[] message) { return new BinaryReader(new MemoryStream(message), Encoding.UTF8); }

        internal static void Write(BinaryWriter w, Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }

        internal static Vector3 ReadVector3(BinaryReader r) { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }

        internal static void Write(BinaryWriter w, Quaternion q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }

        internal static Quaternion ReadQuaternion(BinaryReader r) { return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }

        // A call on a networked script: its object, which of the object's NetworkBehaviours, the method and the arguments.
        internal static byte[] Call(byte kind, NetworkBehaviour behaviour, MethodInfo method, object[] args)
        {
            return Message(kind, w =>
            {
                w.Write(behaviour.netId.Value);
                w.Write(Array.IndexOf(behaviour.GetComponents<NetworkBehaviour>(), behaviour));
                w.Write(method.Name);
                var parameters = method.GetParameters();
                for (int i = 0; i < parameters.Length; i++) WriteValue(w, parameters[i].ParameterType, args[i]);
            });
        }

        static void WriteValue(BinaryWriter w, Type type, object value)
        {
            if (type == typeof(int) || type.IsEnum) w.Write(Convert.ToInt32(value));
            else if (type == typeof(bool)) w.Write((bool)value);
            else if (type == typeof(float)) w.Write((float)value);
            else if (type == typeof(uint)) w.Write((uint)value);
            else if (type == typeof(short)) w.Write((short)value);
            else if (type == typeof(Vector3)) Write(w, (Vector3)value);
            else if (type == typeof(Quaternion)) Write(w, (Quaternion)value);
            else if (type == typeof(Color)) { var c = (Color)value; w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); }
            else if (type == typeof(NetworkInstanceId)) w.Write(((NetworkInstanceId)value).Value);
            else
            {
                w.Write(value != null);
                if (value != null) w.Write(type == typeof(string) ? (string)value : JsonUtility.ToJson(value));
            }
        }

        static object ReadValue(BinaryReader r, Type type)
        {
            if (type.IsEnum) return Enum.ToObject(type, r.ReadInt32());
            if (type == typeof(int)) return r.ReadInt32();
            if (type == typeof(bool)) return r.ReadBoolean();
            if (type == typeof(float)) return r.ReadSingle();
            if (type == typeof(uint)) return r.ReadUInt32();
            if (type == typeof(short)) return r.ReadInt16();
            if (type == typeof(Vector3)) return ReadVector3(r);
            if (type == typeof(Quaternion)) return ReadQuaternion(r);
            if (type == typeof(Color)) return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            if (type == typeof(NetworkInstanceId)) return new NetworkInstanceId(r.ReadUInt32());
            if (!r.ReadBoolean()) return null;
            string text = r.ReadString();
            return type == typeof(string) ? text : JsonUtility.FromJson(text, type);
        }

        // Reads a call and runs it on the script it names, found by find (null: the object is not here).
        internal static void Dispatch(BinaryReader r, Func<NetworkInstanceId, NetworkIdentity> find, Func<NetworkBehaviour, bool> allowed)
        {
            var identity = find(new NetworkInstanceId(r.ReadUInt32()));
            int index = r.ReadInt32();
            string name = r.ReadString();
            if (identity == null) return;
            var behaviours = identity.GetComponents<NetworkBehaviour>();
            if (index < 0 || index >= behaviours.Length || !allowed(behaviours[index])) return;
            var method = NetworkBehaviour.Method(behaviours[index].GetType(), name);
            var parameters = method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++) args[i] = ReadValue(r, parameters[i].ParameterType);
            behaviours[index].Run(method, args);
        }
    }
}
