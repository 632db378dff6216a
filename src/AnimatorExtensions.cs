/*
 * Extension helpers for Animator that read the active state of a layer, restore parameters to
 * their defaults, and run a callback when a state ends or reaches a point in time. Each CallMe
 * method builds one of the public polling coroutines, wraps it in a ManagedCoroutine, starts it on
 * the given MonoBehaviour and returns the wrapper. The coroutines check one layer's current state
 * by name once per frame, so they keep running only while that MonoBehaviour runs them.
 */
using UnityEngine;
using System.Collections;

public static class AnimatorExtensions 
{
    public static void GetCurrentState(this Animator animator,int layer, ref float time, ref int name)
    {
        // The next-state info has a zero hash when no transition is under way, and then the
        // current state is used, so during a transition the target state is reported.
        AnimatorStateInfo asi = animator.GetNextAnimatorStateInfo(layer);

        if (asi.shortNameHash == 0)
            asi = animator.GetCurrentAnimatorStateInfo(layer);

        name = asi.shortNameHash;

        // normalizedTime counts completed loops in its integer part, and the modulo keeps only the
        // fraction of the current loop, e.g. 2.3 becomes about 0.3.
        time = asi.normalizedTime % 1.0f;
    }

    public static void ResetParameters(this Animator animator)
    {
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            // Triggers are cleared, and the other three types get the default value set in the
            // controller.
            switch (param.type)
            {
                case AnimatorControllerParameterType.Trigger:
                    animator.ResetTrigger(param.name);
                    break;
                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(param.name, param.defaultInt);
                    break;
                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(param.name, param.defaultFloat);
                    break;
                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(param.name, param.defaultBool);
                    break;
            }
        }
    }

    //Reset the parameters to the default ones and play again the initialState
    public static void ResetAnimator(this Animator animator,string initialState ,int layer)
    {
        // Parameters are restored before Play, so the restarted state evaluates its transitions
        // against default values rather than leftover ones.
        animator.ResetParameters();
        animator.Play(initialState,layer);
    }

    public delegate void AnimatorCallback(Animator animator, Object obj);

    //Calls the delegate when the current anim state is not the waiting one
    public static ManagedCoroutine CallMeWhenFinishState(this Animator animator, MonoBehaviour mono, int layer, string StateName ,AnimatorCallback callback = null, Object userData = null)
    {
        IEnumerator call = CallMeWhenFinishStateCoroutine(animator, layer, StateName, callback, userData);
        ManagedCoroutine mcoroutine = new ManagedCoroutine(call);
        mono.StartCoroutine(mcoroutine.Start());
        return mcoroutine;

    }

    //Calls the delegate when the current anim state is the new one and waits until finishes
    public static ManagedCoroutine CallMeWhenFinishStateWaiting(this Animator animator, MonoBehaviour mono, int layer, string StateName, AnimatorCallback callback = null, Object userData = null)
    {
        IEnumerator call = WaitAndCallMeWhenFinishStateCoroutine(animator, layer, StateName, callback, userData);
        ManagedCoroutine mcoroutine = new ManagedCoroutine(call);
        mono.StartCoroutine(mcoroutine.Start());
        return mcoroutine;
    }

    public static ManagedCoroutine CallMeAtStateTime(this Animator animator, MonoBehaviour mono, int layer, string StateName, float normalizedTime, AnimatorCallback callback = null, Object userData = null)
    {
        IEnumerator call = CallMeAtStateTimeCoroutine(animator, layer, StateName, normalizedTime, callback, userData);
        ManagedCoroutine mcoroutine = new ManagedCoroutine(call);
        mono.StartCoroutine(mcoroutine.Start());
        return mcoroutine;
    }
    
    public static IEnumerator CallMeWhenFinishStateCoroutine(Animator animator, int layer, string StateName, AnimatorCallback callback, Object userData)
    {
        // Exits as soon as the current state is not StateName, so if it already isn't at the first
        // check, the callback runs without waiting.
        while (animator.GetCurrentAnimatorStateInfo(layer).IsName(StateName))
            yield return null;

        if (callback != null)
            callback(animator, userData);
    }

    public static IEnumerator WaitAndCallMeWhenFinishStateCoroutine(Animator animator, int layer, string StateName, AnimatorCallback callback, Object userData)
    {

        // First waits for the state to become current, then for it to end, so if it is never
        // entered the callback never runs.
        while (!animator.GetCurrentAnimatorStateInfo(layer).IsName(StateName))
            yield return null;

        while (animator.GetCurrentAnimatorStateInfo(layer).IsName(StateName))
            yield return null;

        if (callback != null)
            callback(animator, userData);
    }

    public static IEnumerator CallMeAtStateTimeCoroutine(Animator animator, int layer, string StateName, float time, AnimatorCallback callback, Object userData)
    {
        // lastTime stays 0, so the test reduces to time > 0 and currentTime >= time: with time
        // 0.5, frames reading 0.48 and then 0.52 break at 0.52. A time of 0 or less never matches,
        // and leaving the state also ends the loop, so the callback then runs when the state ends.
        float lastTime = 0.0f;
        while (animator.GetCurrentAnimatorStateInfo(layer).IsName(StateName))
        {
            float currentTime = animator.GetCurrentAnimatorStateInfo(layer).normalizedTime;

            if (lastTime < time && currentTime >= time)
                break;
            yield return null;
        }

        if (callback != null)
            callback(animator, userData);
    }

}
