/*
 * Starts the named animation state at a random normalized time, so copies of this object play out
 * of step.
 */
using UnityEngine;

public class AnimatorRandomTime : MonoBehaviour {

    public Animator animator;

    public int layer;
    public string animationID = string.Empty;

    void Start()
    {
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }

        animator.Play(animationID, layer, Random.Range(0f, 1f));
    }

}
