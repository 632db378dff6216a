using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on the layer of an animator controller so it hears every state. Holds one callback per
/// event and state name hash (Animator.StringToHash of the bare state name); registering again
/// replaces the old callback, and null removes it.
/// </summary>
public class BehaviourCallbacks : StateMachineBehaviour
{
    public enum EVENT
    {
        ON_ENTER,
        ON_UPDATE,
        ON_EXIT,
    }

    public delegate void EventCallback(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex);

    // Indexed by EVENT.
    Dictionary<int, EventCallback>[] callbacks =
    {
        new Dictionary<int, EventCallback>(),
        new Dictionary<int, EventCallback>(),
        new Dictionary<int, EventCallback>(),
    };

    public void SetEventCallback(EVENT evt, int stateNameHash, EventCallback callback)
    {
        if (callback == null)
        {
            callbacks[(int)evt].Remove(stateNameHash);
        }
        else
        {
            callbacks[(int)evt][stateNameHash] = callback;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Call(EVENT.ON_ENTER, animator, stateInfo, layerIndex);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Call(EVENT.ON_UPDATE, animator, stateInfo, layerIndex);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Call(EVENT.ON_EXIT, animator, stateInfo, layerIndex);
    }

    void Call(EVENT evt, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EventCallback callback;
        if (callbacks[(int)evt].TryGetValue(stateInfo.shortNameHash, out callback))
        {
            callback(this, animator, stateInfo, layerIndex);
        }
    }
}
