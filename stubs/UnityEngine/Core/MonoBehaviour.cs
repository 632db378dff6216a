// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines and Invoke, run by the stand-in's player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<PlayerLoop.Invocation> invocations = new List<PlayerLoop.Invocation>();
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartCoroutine((IEnumerator)Messages.Call(this, methodName, value));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            invocations.Add(new PlayerLoop.Invocation(methodName, Time.time + time));
        }

        public void CancelInvoke() { invocations.Clear(); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    // A running coroutine: a stack of nested enumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        float resumeAt;
        bool realtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        // Whether the coroutine may go on in the given phase of the frame.
        internal bool Ready(PlayerLoop.Phase phase)
        {
            if (done) return false;
            switch (waitFor)
            {
                case WaitForEndOfFrame _: return phase == PlayerLoop.Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == PlayerLoop.Phase.FixedUpdate;
                case WaitForSeconds _: return phase == PlayerLoop.Phase.Update && (realtime ? Time.unscaledTime : Time.time) >= resumeAt;
                case Coroutine co: return phase == PlayerLoop.Phase.Update && co.done;
                case AsyncOperation op: return phase == PlayerLoop.Phase.Update && op.isDone;
                case CustomYieldInstruction custom: return phase == PlayerLoop.Phase.Update && !custom.keepWaiting;
                default: return phase == PlayerLoop.Phase.Update;
            }
        }

        internal void Step()
        {
            waitFor = null;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = current;
                if (current is WaitForSeconds w) { resumeAt = Time.time + w.seconds; realtime = false; }
                return;
            }
            if (stack.Count == 0) Stop();
        }
    }
}
