// Stand-in for UnityEngine.Object (Unity engine): names, instantiation of whole hierarchies, deferred destruction,
// DontDestroyOnLoad and the object finders, over the objects of the stand-in's own player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)CreateInstance(original.GetType());
                var plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                // Every writable field is copied here, private ones too, and by reference. Unity
                // copies only serialized fields and gives nested serialized data its own copies.
                CopyFields(original, copy, plain, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            using (PlayerLoop.Defer())
            {
                clone = CloneTree(sourceGo, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, map, false);
                clone.name = sourceGo.name + "(Clone)";
                var t = clone.transform;
                if (parent != null) t.SetParent(parent, worldSpace && !position.HasValue);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent == null) { t.localPosition = sourceGo.transform.localPosition; t.localRotation = sourceGo.transform.localRotation; }
            }
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            map[source] = go;
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActiveNoNotify(source.activeSelf);
            var st = source.transform;
            if (st.GetType() != typeof(Transform)) go.Attach((Transform)CreateInstance(st.GetType()));
            var t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (var c in source.RawComponents)
            {
                if (c is Transform) continue;
                var nc = (Component)CreateInstance(c.GetType());
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledNoNotify(b.enabled);
                go.Attach(nc);
            }
            for (int i = 0; i < st.childCount; i++)
            {
                var child = CloneTree(st.GetChild(i).gameObject, map);
                child.transform.SetParent(t, false);
            }
            return go;
        }

        internal static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type, true);
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            // No generic collection but List<T> is serialized: a copy keeps the dictionary its own initializer made.
            if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        // Copies the serialized fields (public or [SerializeField]) of a component, as Unity's serializer would;
        // references into the copied hierarchy are pointed at their copies.
        internal static void CopyFields(object from, object to, Dictionary<object, object> map, bool allFields)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (allFields ? !f.IsInitOnly : IsSerialized(f))
                        f.SetValue(to, CopyValue(f.GetValue(from), map, allFields));
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool shallow)
        {
            if (value == null || shallow) return value;
            if (value is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, false), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, false));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && !(value is IDictionary))
            {
                // A serialized object met twice is copied once here, so shared references stay
                // shared, and a null stays null. Unity's serializer copies each reference
                // separately and fills a null field of a serializable class with a new instance.
                if (map.TryGetValue(value, out var done)) return done;
                var copy = type.IsValueType ? value : CreateInstance(type);
                if (!type.IsValueType) map[value] = copy;
                else copy = CopyStruct(value, map);
                if (!type.IsValueType) CopyFields(value, copy, map, false);
                return copy;
            }
            return value;
        }

        static object CopyStruct(object value, Dictionary<object, object> map)
        {
            object boxed = value;
            foreach (var f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType && !(f.FieldType == typeof(string)))
                    f.SetValue(boxed, CopyValue(f.GetValue(boxed), map, false));
            return boxed;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object in a hierarchy is marked here; Unity applies DontDestroyOnLoad only to
            // root GameObjects and warns for others.
            if (go != null) go.keptOnLoad = true;
        }

        // ---- Finders ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in PlayerLoop.ActiveObjects(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in PlayerLoop.ActiveObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
