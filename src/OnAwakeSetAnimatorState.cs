/*
 * On Awake, plays the animator state named by animationStateID on the assigned Animator, and does
 * nothing when no Animator is assigned.
 */
using UnityEngine;

public class OnAwakeSetAnimatorState : MonoBehaviour {

	public string animationStateID; 
	public Animator animator;

	void Awake()
	{
		if (animator != null) animator.Play(animationStateID); 
	}

}
