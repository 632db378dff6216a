// Stand-in for UnityEngine.GameObject (Unity engine): components, activation with the messages it sends,
// tags, layers and the finders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;
        internal bool keptOnLoad;
        internal bool isAsset;
        internal readonly long order = PlayerLoop.NextOrder();
        internal int sceneHandle;

        /// <summary>
        /// Any string can be set as a tag here; Unity throws when a tag not defined in the project
        /// is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = PlayerLoop.BuildingAsset;
            sceneHandle = PlayerLoop.CurrentSceneHandle;
            PlayerLoop.Register(this);
            Attach(new Transform());
            foreach (var t in components) AddComponent(t);
        }

        internal IReadOnlyList<Component> RawComponents { get { return components; } }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfFlag) return false;
                var p = transform.parent;
                return p == null ? true : p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void SetActiveNoNotify(bool value) { activeSelfFlag = value; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) PlayerLoop.HierarchyActiveChanged(this, isActive);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
            {
                if (transform != null) { transform.HandOver(t); components.Remove(transform); transform.destroyed = true; }
                transform = t;
                components.Insert(0, c);
                return;
            }
            components.Add(c);
        }

        internal void Detach(Component c) { components.Remove(c); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)CreateInstance(componentType);
            Attach(c);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var c in Collect(typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }

        IEnumerable<Component> Collect(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in transform.Children)
                foreach (var c in child.gameObject.Collect(type, includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in PlayerLoop.SceneObjects())
                    if (go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
                    {
                        var t = go.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in PlayerLoop.SceneObjects()) if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            // Every primitive gets a MeshCollider and an empty named Mesh here. Unity gives each
            // primitive its built-in mesh and a matching collider, such as a BoxCollider for Cube
            // or a SphereCollider for Sphere.
            go.AddComponent<MeshCollider>();
            return go;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
