// Part of the Unity engine stand-in: the player loop. It keeps the scene's objects, sends the script messages
// in Unity's order, runs coroutines and Invoke, destroys at the end of the frame and loads scenes.
// Each frame advances time by a fixed 1/60 s, so runs are the same on every machine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        internal sealed class Invocation
        {
            internal readonly string Method;
            internal readonly float At;
            internal Invocation(string method, float at) { Method = method; At = at; }
        }

        sealed class Scope : IDisposable
        {
            readonly Action end;
            internal Scope(Action end) { this.end = end; }
            public void Dispose() { end(); }
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static List<GameObject> deferred;
        static long order;
        internal static bool BuildingAsset;
        internal static int CurrentSceneHandle;

        internal static long NextOrder() { return ++order; }

        internal static void Reset()
        {
            // The old engine's objects are gone, as in a new process: they compare equal to null (no messages are sent).
            foreach (var go in objects)
            {
                foreach (var c in go.RawComponents) c.destroyed = true;
                go.destroyed = true;
            }
            objects.Clear();
            toDestroy.Clear();
            deferred = null;
            BuildingAsset = false;
        }

        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            objects.Add(go);
            if (deferred != null) deferred.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        internal static IEnumerable<Object> ActiveObjects(Type type)
        {
            foreach (var go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.RawComponents) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Builds objects without sending messages; when the scope ends, the new active ones wake up in creation order.
        internal static IDisposable Defer()
        {
            if (deferred != null) return new Scope(() => { });
            deferred = new List<GameObject>();
            return new Scope(() =>
            {
                var woken = deferred;
                deferred = null;
                foreach (var go in woken)
                    if (!go.destroyed && go.activeInHierarchy) Wake(go);
            });
        }

        // Builds prefabs: objects made in this scope are assets, outside every scene, and never wake.
        internal static IDisposable Asset()
        {
            BuildingAsset = true;
            return new Scope(() => BuildingAsset = false);
        }

        // Awake and OnEnable for the components of one object (not its children).
        static void Wake(GameObject go)
        {
            foreach (var c in new List<Component>(go.RawComponents))
            {
                if (!(c is MonoBehaviour mb) || c.destroyed || !go.activeInHierarchy) continue;
                if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake", null); }
                if (mb.enabled && !mb.destroyed && go.activeInHierarchy) Messages.Send(mb, "OnEnable", null);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.isAsset || deferred != null || !(c is MonoBehaviour mb) || !go.activeInHierarchy) return;
            mb.awoken = true;
            Messages.Send(mb, "Awake", null);
            if (mb.enabled && !mb.destroyed && go.activeInHierarchy) Messages.Send(mb, "OnEnable", null);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.isAsset || deferred != null) return;
            if (active) WakeTree(go);
            else DisableTree(go, true);
        }

        static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            Wake(go);
            foreach (var child in go.transform.Children.ToArray()) WakeTree(child.gameObject);
        }

        // The object itself may have just been set inactive; its children that were already inactive get nothing.
        static void DisableTree(GameObject go, bool root)
        {
            if (!root && !go.activeSelf) return;
            foreach (var c in new List<Component>(go.RawComponents))
                if (c is MonoBehaviour mb && !c.destroyed)
                {
                    if (mb.enabled && mb.awoken) Messages.Send(mb, "OnDisable", null);
                    mb.StopAllCoroutines();
                }
            foreach (var child in go.transform.Children.ToArray()) DisableTree(child.gameObject, false);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject.isAsset || deferred != null || !mb.awoken) return;
            Messages.Send(mb, value ? "OnEnable" : "OnDisable", null);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            toDestroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in new List<Component>(go.RawComponents)) DestroyComponent(c, active);
                go.transform.DetachFromParent();
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.Detach(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (active && mb.enabled && mb.awoken) Messages.Send(mb, "OnDisable", null);
                if (mb.awoken) Messages.Send(mb, "OnDestroy", null);
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            c.destroyed = true;
        }

        // ---- the frame ----

        static List<MonoBehaviour> Running(bool startedOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.RawComponents)
                        if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && mb.awoken && (!startedOnly || mb.started)) list.Add(mb);
            return list;
        }

        static IEnumerable<Component> EngineComponents()
        {
            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.RawComponents.ToArray())
                        if (!c.destroyed && (!(c is Behaviour b) || b.enabled) && !(c is MonoBehaviour)) yield return c;
        }

        static void Send(List<MonoBehaviour> list, string message)
        {
            foreach (var mb in list)
                if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && Messages.Has(mb, message))
                    Messages.Send(mb, message, null);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var list = Running(false).FindAll(mb => !mb.started);
                if (list.Count == 0) return;
                foreach (var mb in list)
                    if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        mb.started = true;
                        Messages.Send(mb, "Start", null);
                    }
            }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var go in SceneObjects())
                foreach (var c in go.RawComponents.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.coroutines.Count > 0)
                        foreach (var co in mb.coroutines.ToArray())
                            if (co.Ready(phase)) co.Step();
        }

        static void RunInvokes()
        {
            foreach (var go in SceneObjects())
                foreach (var c in go.RawComponents.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.invocations.Count > 0)
                        foreach (var inv in mb.invocations.ToArray())
                        {
                            if (inv.At > Time.time || !mb.invocations.Contains(inv)) continue;
                            mb.invocations.Remove(inv);
                            Messages.Call(mb, inv.Method, null);
                        }
        }

        internal static void Frame()
        {
            Input.BeginFrame();
            Time.BeginFrame();
            Networking.NetworkManager.Pump();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.timeScale > 0f)
            {
                Time.BeginFixedStep();
                foreach (var c in EngineComponents()) c.EngineFixedUpdate();
                Send(Running(true), "FixedUpdate");
                Contacts.Step();
                RunCoroutines(Phase.FixedUpdate);
                Time.EndFixedStep();
            }
            Send(Running(true), "Update");
            RunInvokes();
            RunCoroutines(Phase.Update);
            foreach (var c in EngineComponents()) c.EngineUpdate();
            Send(Running(true), "LateUpdate");
            // EndOfFrame coroutines resume here before the scheduled destructions below are
            // carried out, so objects destroyed during this frame still exist when they run. In
            // Unity, destruction is done before rendering and WaitForEndOfFrame resumes after
            // rendering, so those objects are already gone.
            RunCoroutines(Phase.EndOfFrame);
            foreach (var d in toDestroy.ToArray())
                if (d.at <= Time.time) { toDestroy.Remove(d); DestroyNow(d.obj); }
            SceneManager.EndOfFrame();
        }

        // ---- scenes ----

        internal static void UnloadSceneObjects()
        {
            foreach (var go in SceneObjects())
                if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
        }
    }
}
