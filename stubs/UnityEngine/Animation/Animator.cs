// Stand-in for UnityEngine.Animator (Unity engine): plays a RuntimeAnimatorController's base layer. It keeps the
// parameter values, the current state and its time; each frame (or on Update(deltaTime)) it advances the state's
// time, takes at most one transition (instantly) and tells the state machine behaviours.
using System.Collections.Generic;
using System.Text;
using Controller = UnityEngine.RuntimeAnimatorController;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController controller;

        // The inspector's Update Mode: UnscaledTime keeps animating while Time.timeScale is 0 (a pause menu).
        public AnimatorUpdateMode updateMode;

        // Runtime state, for the controller it was made from.
        Controller bound;
        readonly Dictionary<int, float> values = new Dictionary<int, float>();
        readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> behaviours = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
        readonly List<StateMachineBehaviour> behaviourList = new List<StateMachineBehaviour>();
        readonly HashSet<string> warned = new HashSet<string>();
        Controller.State current;
        float stateTime;
        bool entered;
        Controller.State playState;
        float playTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; Bind(); }
        }

        // ---- parameters ----

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                EnsureBound();
                if (bound == null) return new AnimatorControllerParameter[0];
                return bound.Parameters.ConvertAll(p => p.Copy()).ToArray();
            }
        }

        public bool GetBool(string name) { return Get(name, AnimatorControllerParameterType.Bool) != 0f; }
        public float GetFloat(string name) { return Get(name, AnimatorControllerParameterType.Float); }

        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 1f); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 0f); }

        AnimatorControllerParameter Parameter(string name, AnimatorControllerParameterType type)
        {
            EnsureBound();
            var p = bound != null ? bound.FindParameter(StringToHash(name)) : null;
            if (p != null && p.type == type) return p;
            if (bound != null && warned.Add(name))
                Debug.LogWarning(p == null ? "Parameter '" + name + "' does not exist." : "Parameter type '" + type + "' does not match parameter '" + name + "'.");
            return null;
        }

        float Get(string name, AnimatorControllerParameterType type)
        {
            var p = Parameter(name, type);
            return p != null ? values[p.NameHash] : 0f;
        }

        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            var p = Parameter(name, type);
            if (p != null) values[p.NameHash] = value;
        }

        // ---- behaviours ----

        // The first behaviour of the type, among the layer's then the states' (this animator's copies).
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            EnsureBound();
            foreach (var b in behaviourList) if (b is T t) return t;
            return null;
        }

        // ---- states ----

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureBound();
            return layerIndex == 0 ? Info(current) : new AnimatorStateInfo();
        }

        // Transitions are instant, so there is never a next state: the info is empty.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        // Goes to the state at the next update, from the normalized time (0 by default), leaving the current one.
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            EnsureBound();
            var state = bound != null && layer <= 0 ? bound.FindState(StringToHash(stateName)) : null;
            if (state == null)
            {
                Debug.LogWarning("Animator.Play: state '" + stateName + "' could not be found in layer " + layer + " of " + name + ".");
                return;
            }
            playState = state;
            playTime = float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime;
        }

        // Advances the animator by deltaTime now, whether or not it is enabled.
        public void Update(float deltaTime) { Advance(deltaTime); }

        internal override void EngineUpdate() { Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime); }

        // ---- the state machine ----

        void EnsureBound()
        {
            if (!ReferenceEquals(bound, controller)) Bind();
        }

        // Starts afresh on the controller: default parameter values, the default state (entered at the next update)
        // and this animator's own copies of the behaviours.
        void Bind()
        {
            bound = controller;
            values.Clear();
            behaviours.Clear();
            behaviourList.Clear();
            warned.Clear();
            current = null;
            playState = null;
            stateTime = 0f;
            entered = false;
            if (bound == null) return;
            foreach (var p in bound.Parameters) values[p.NameHash] = p.DefaultValue;
            foreach (var b in bound.LayerBehaviours) CopyBehaviour(b);
            foreach (var s in bound.States) foreach (var b in s.Behaviours) CopyBehaviour(b);
            current = bound.DefaultState;
        }

        // A fresh instance with the template's serialized fields, as loading it from the controller asset would give.
        void CopyBehaviour(StateMachineBehaviour template)
        {
            if (template == null || behaviours.ContainsKey(template)) return;
            var copy = (StateMachineBehaviour)CreateInstance(template.GetType());
            CopyFields(template, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), false);
            copy.name = template.name;
            behaviours[template] = copy;
            behaviourList.Add(copy);
        }

        AnimatorStateInfo Info(Controller.State state)
        {
            if (state == null) return new AnimatorStateInfo();
            float normalized = state.Length > 0f ? stateTime / state.Length : 1f;
            return new AnimatorStateInfo(state.ShortNameHash, state.FullPathHash, normalized);
        }

        void Advance(float deltaTime)
        {
            EnsureBound();
            var ctrl = bound;
            if (ctrl == null || current == null) return;
            bool justEntered = false;
            if (playState != null)
            {
                var to = playState;
                playState = null;
                if (entered && !Notify(current, 2)) return;
                current = to;
                stateTime = playTime * to.Length;
                entered = false;
            }
            else if (entered) stateTime += deltaTime;
            if (!entered)
            {
                entered = true;
                justEntered = true;
                if (!Notify(current, 0)) return;
            }
            var transition = FindTransition(ctrl);
            if (transition != null)
            {
                foreach (var c in transition.Conditions)
                    if (c.Parameter.type == AnimatorControllerParameterType.Trigger) values[c.Parameter.NameHash] = 0f;
                if (!Notify(current, 2)) return;
                current = transition.To;
                stateTime = 0f;
                Notify(current, 0);
            }
            else if (!justEntered) Notify(current, 1);
        }

        Controller.Transition FindTransition(Controller ctrl)
        {
            foreach (var t in ctrl.Transitions)
                if (t.From == null && t.To != current && Holds(t)) return t;
            foreach (var t in ctrl.Transitions)
                if (t.From == current && Holds(t)) return t;
            return null;
        }

        bool Holds(Controller.Transition t)
        {
            // (with a little slack for the sum of 1/60 s frames)
            if (t.HasExitTime && Info(current).normalizedTime < 1f - 1e-4f) return false;
            foreach (var c in t.Conditions)
            {
                float v = values[c.Parameter.NameHash];
                bool ok;
                switch (c.Mode)
                {
                    case EngineHost.AnimatorConditionMode.If: ok = v != 0f; break;
                    case EngineHost.AnimatorConditionMode.IfNot: ok = v == 0f; break;
                    case EngineHost.AnimatorConditionMode.Greater: ok = v > c.Threshold; break;
                    case EngineHost.AnimatorConditionMode.Less: ok = v < c.Threshold; break;
                    case EngineHost.AnimatorConditionMode.Equals: ok = v == c.Threshold; break;
                    default: ok = v != c.Threshold; break;
                }
                if (!ok) return false;
            }
            return true;
        }

        // Tells the state's behaviours, then the layer's: 0 enter, 1 update, 2 exit. Says whether the animator
        // still plays the same controller afterwards (a behaviour may have replaced or destroyed it).
        bool Notify(Controller.State state, int what)
        {
            var ctrl = bound;
            var info = Info(state);
            var list = new List<StateMachineBehaviour>(state.Behaviours);
            list.AddRange(ctrl.LayerBehaviours);
            foreach (var template in list)
            {
                if (!behaviours.TryGetValue(template, out var b)) continue;
                if (what == 0) b.OnStateEnter(this, info, 0);
                else if (what == 1) b.OnStateUpdate(this, info, 0);
                else b.OnStateExit(this, info, 0);
                if (bound != ctrl || destroyed) return false;
            }
            return true;
        }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
}
