// The host part: the animator controllers that the scripts wait on, as Unity's controller assets would hold them.
using UnityEngine;
using If = UnityEngine.EngineHost.AnimatorConditionMode;

public static class Controllers
{
    const float Clip = 0.25f;

    // UIScreen: bool Show; states Hidden, Showing, Shown, Hidding.
    public static RuntimeAnimatorController Screen() { return Cycle("Screen", "Show", "Hidden", "Showing", "Shown", "Hidding"); }

    // SystemWindow: bool Enter; states OnHidden, OnEnter, OnIddle, OnExit.
    public static RuntimeAnimatorController Window() { return Cycle("Window", "Enter", "OnHidden", "OnEnter", "OnIddle", "OnExit"); }

    // Hidden until the flag is set, then in and shown; out again once it is cleared. BehaviourCallbacks hears each state.
    public static RuntimeAnimatorController Cycle(string name, string flag, string hidden, string entering, string shown, string leaving)
    {
        var c = EngineHost.Controller(name);
        EngineHost.AddParameter(c, flag, AnimatorControllerParameterType.Bool);
        EngineHost.AddState(c, hidden, Clip);
        EngineHost.AddState(c, entering, Clip);
        EngineHost.AddState(c, shown, Clip);
        EngineHost.AddState(c, leaving, Clip);
        EngineHost.AddBehaviour(c, new BehaviourCallbacks());
        EngineHost.AddTransition(c, hidden, entering, false, (flag, If.If, 0f));
        EngineHost.AddTransition(c, entering, shown, true);
        EngineHost.AddTransition(c, shown, leaving, false, (flag, If.IfNot, 0f));
        EngineHost.AddTransition(c, leaving, hidden, true);
        return c;
    }

    // LoadingScreen: bools Enter and waitToUser; states OnHidden, OnEnter, OnIdle, WaitingToUser, OnExit.
    public static RuntimeAnimatorController Loading()
    {
        var c = EngineHost.Controller("Loading");
        EngineHost.AddParameter(c, "Enter", AnimatorControllerParameterType.Bool);
        EngineHost.AddParameter(c, "waitToUser", AnimatorControllerParameterType.Bool);
        EngineHost.AddState(c, "OnHidden", Clip);
        EngineHost.AddState(c, "OnEnter", Clip);
        EngineHost.AddState(c, "OnIdle", Clip);
        EngineHost.AddState(c, "WaitingToUser", Clip);
        EngineHost.AddState(c, "OnExit", Clip);
        EngineHost.AddBehaviour(c, new BehaviourCallbacks());
        EngineHost.AddTransition(c, "OnHidden", "OnEnter", false, ("Enter", If.If, 0f));
        EngineHost.AddTransition(c, "OnEnter", "OnIdle", true);
        EngineHost.AddTransition(c, "OnIdle", "WaitingToUser", false, ("Enter", If.IfNot, 0f), ("waitToUser", If.If, 0f));
        EngineHost.AddTransition(c, "OnIdle", "OnExit", false, ("Enter", If.IfNot, 0f), ("waitToUser", If.IfNot, 0f));
        EngineHost.AddTransition(c, "WaitingToUser", "OnExit", false, ("waitToUser", If.IfNot, 0f));
        EngineHost.AddTransition(c, "OnExit", "OnHidden", true);
        return c;
    }

    // The coins and stars panels: bool Enter slides them in; trigger Vibrate shakes them.
    public static RuntimeAnimatorController Panel()
    {
        var c = EngineHost.Controller("Panel");
        EngineHost.AddParameter(c, "Enter", AnimatorControllerParameterType.Bool);
        EngineHost.AddParameter(c, "Vibrate", AnimatorControllerParameterType.Trigger);
        EngineHost.AddState(c, "Out", Clip);
        EngineHost.AddState(c, "In", Clip);
        EngineHost.AddState(c, "Vibrate", Clip);
        EngineHost.AddTransition(c, "Out", "In", false, ("Enter", If.If, 0f));
        EngineHost.AddTransition(c, "In", "Out", false, ("Enter", If.IfNot, 0f));
        EngineHost.AddTransition(c, "In", "Vibrate", false, ("Vibrate", If.If, 0f));
        EngineHost.AddTransition(c, "Vibrate", "In", true);
        return c;
    }
}
