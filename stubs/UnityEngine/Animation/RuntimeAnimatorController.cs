// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine): an animator controller with one layer
// ("Base Layer"): parameters, states (name and length in seconds; the first one is the default state),
// transitions between them and the state machine behaviours. The host builds it through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            internal string Name;
            internal int ShortNameHash;
            internal int FullPathHash;
            internal float Length;
            internal StateMachineBehaviour[] Behaviours;
        }

        internal struct Condition
        {
            internal AnimatorControllerParameter Parameter;
            internal EngineHost.AnimatorConditionMode Mode;
            internal float Threshold;
        }

        internal sealed class Transition
        {
            internal State From;   // null: from any state
            internal State To;
            internal bool HasExitTime;
            internal Condition[] Conditions;
        }

        internal const string LayerName = "Base Layer";

        internal List<AnimatorControllerParameter> Parameters = new List<AnimatorControllerParameter>();
        internal List<State> States = new List<State>();
        internal List<Transition> Transitions = new List<Transition>();
        // Behaviours on the layer's state machine: they hear about every state.
        internal List<StateMachineBehaviour> LayerBehaviours = new List<StateMachineBehaviour>();

        internal State DefaultState { get { return States.Count > 0 ? States[0] : null; } }

        internal State FindState(int hash)
        {
            foreach (var s in States) if (s.ShortNameHash == hash || s.FullPathHash == hash) return s;
            return null;
        }

        internal AnimatorControllerParameter FindParameter(int hash)
        {
            foreach (var p in Parameters) if (p.NameHash == hash) return p;
            return null;
        }
    }
}
