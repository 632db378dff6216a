// Part of the Unity engine stand-in: the host-only API for animator controllers, which Unity's editor would build.
// A controller has one layer; its first state is the default state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // How a transition's condition tests its parameter: If = bool true or trigger set (the trigger is
        // consumed when the transition is taken), IfNot = bool false; the others compare an int or float with the threshold.
        public enum AnimatorConditionMode { If, IfNot, Greater, Less, Equals, NotEqual }

        public static RuntimeAnimatorController Controller(string name)
        {
            return new RuntimeAnimatorController { name = name };
        }

        // defaultValue: the float or int value; for a bool, anything but 0 is true.
        public static void AddParameter(RuntimeAnimatorController controller, string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            controller.Parameters.Add(new AnimatorControllerParameter
            {
                name = name,
                type = type,
                defaultFloat = type == AnimatorControllerParameterType.Float ? defaultValue : 0f,
                defaultInt = type == AnimatorControllerParameterType.Int ? (int)defaultValue : 0,
                defaultBool = type == AnimatorControllerParameterType.Bool && defaultValue != 0f
            });
        }

        // A state that lasts length seconds (its normalized time reaches 1 then), with the behaviours on it.
        public static void AddState(RuntimeAnimatorController controller, string name, float length, params StateMachineBehaviour[] behaviours)
        {
            controller.States.Add(new RuntimeAnimatorController.State
            {
                Name = name,
                ShortNameHash = Animator.StringToHash(name),
                FullPathHash = Animator.StringToHash(RuntimeAnimatorController.LayerName + "." + name),
                Length = length,
                Behaviours = behaviours ?? new StateMachineBehaviour[0]
            });
        }

        // A behaviour on the layer's state machine: it is told about every state.
        public static void AddBehaviour(RuntimeAnimatorController controller, StateMachineBehaviour behaviour)
        {
            controller.LayerBehaviours.Add(behaviour);
        }

        // from null: from any state (except to itself). With hasExitTime the transition also waits until the state's
        // length is over. Transitions from any state are tried first, then the others in the order they were added.
        public static void AddTransition(RuntimeAnimatorController controller, string from, string to, bool hasExitTime,
            params (string parameter, AnimatorConditionMode mode, float threshold)[] conditions)
        {
            var list = new List<RuntimeAnimatorController.Condition>();
            foreach (var c in conditions)
            {
                var p = controller.FindParameter(Animator.StringToHash(c.parameter));
                if (p == null) throw new ArgumentException("No parameter '" + c.parameter + "' in controller " + controller.name);
                list.Add(new RuntimeAnimatorController.Condition { Parameter = p, Mode = c.mode, Threshold = c.threshold });
            }
            controller.Transitions.Add(new RuntimeAnimatorController.Transition
            {
                From = from == null ? null : StateNamed(controller, from),
                To = StateNamed(controller, to),
                HasExitTime = hasExitTime,
                Conditions = list.ToArray()
            });
        }

        static RuntimeAnimatorController.State StateNamed(RuntimeAnimatorController controller, string name)
        {
            var s = controller.FindState(Animator.StringToHash(name));
            if (s == null) throw new ArgumentException("No state '" + name + "' in controller " + controller.name);
            return s;
        }
    }
}
