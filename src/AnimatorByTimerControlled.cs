/*
 * Advances the Animator by a named timer's DeltaTime instead of Unity's own clock, so Start
 * disables it to stop automatic updates.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorByTimerControlled : MonoBehaviour {

	protected Timer timer;

    protected Animator animator;

    public string timerName = "Timer1";
    
    private void Start()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.enabled = false;
    }

    private void Update()
    {
        if (timer == null)
        {
            // Looked up on the first Update rather than in Start, then cached.
            timer = TimeMgr.Instance().GetTimer(timerName);
        }
        animator.Update(timer.DeltaTime);
    }

}
