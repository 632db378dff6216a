// The host part: the animator controllers that the scripts wait on, as Unity's controller assets would hold them.
using UnityEngine;
using If = UnityEngine.EngineHost.AnimatorConditionMode;

public static class Controllers
{
    const float Clip = 0.25f;

    // UIScreen: bool Show; states Hidden, Showing, Shown, Hidding.
    public static RuntimeAnimatorController Screen()
    {
        var c = EngineHost.Controller("Screen");
        EngineHost.AddParameter(c, "Show", AnimatorControllerParameterType.Bool);
        EngineHost.AddState(c, "Hidden", Clip);
        EngineHost.AddState(c, "Showing", Clip);
        EngineHost.AddState(c, "Shown", Clip);
        EngineHost.AddState(c, "Hidding", Clip);
        EngineHost.AddBehaviour(c, new BehaviourCallbacks());
        EngineHost.AddTransition(c, "Hidden", "Showing", false, ("Show", If.If, 0f));
        EngineHost.AddTransition(c, "Showing", "Shown", true);
        EngineHost.AddTransition(c, "Shown", "Hidding", false, ("Show", If.IfNot, 0f));
        EngineHost.AddTransition(c, "Hidding", "Hidden", true);
        return c;
    }

    // SystemWindow: bool Enter; states OnHidden, OnEnter, OnIddle, OnExit.
    public static RuntimeAnimatorController Window()
    {
        var c = EngineHost.Controller("Window");
        EngineHost.AddParameter(c, "Enter", AnimatorControllerParameterType.Bool);
        EngineHost.AddState(c, "OnHidden", Clip);
        EngineHost.AddState(c, "OnEnter", Clip);
        EngineHost.AddState(c, "OnIddle", Clip);
        EngineHost.AddState(c, "OnExit", Clip);
        EngineHost.AddBehaviour(c, new BehaviourCallbacks());
        EngineHost.AddTransition(c, "OnHidden", "OnEnter", false, ("Enter", If.If, 0f));
        EngineHost.AddTransition(c, "OnEnter", "OnIddle", true);
        EngineHost.AddTransition(c, "OnIddle", "OnExit", false, ("Enter", If.IfNot, 0f));
        EngineHost.AddTransition(c, "OnExit", "OnHidden", true);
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
