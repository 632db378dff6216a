/*
 * Drives a group of Animators through their "Show" bool and raises OnShown or OnHidden once all of
 * them reach the matching state. Show sets the flag and stops any pending wait. It starts a fresh
 * polling coroutine only when that direction's event has subscribers. Awake passes StartAsHidden
 * to every animator and then hides the group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIController : MonoBehaviour {
	public delegate void UICallback(UIController controller);
	public bool StartAsHidden;
	public List<Animator> UIAnimators;

	public event UICallback OnShown;
	public event UICallback OnHidden;

	public bool currentState;

	/// <summary>
	/// Wrappers around the polling iterators, rebuilt on each Show call.
	/// </summary>
	ManagedCoroutine showRoutine;
	ManagedCoroutine hideRoutine;

	/// <summary>
	/// Holds the last value passed to Show, without waiting for the animation.
	/// </summary>
	public bool Showing = false;
	public void Awake()
	{
		showRoutine = new ManagedCoroutine (ShowCoroutine ());
		hideRoutine = new ManagedCoroutine (HideCoroutine ());

		foreach(Animator UIAnimator in UIAnimators)
		{
			UIAnimator.SetBool("StartAsHidden",StartAsHidden);
			//When the animator change to hidden we change this parameter . Next time it will start shown
			BehaviourCallbacks behaviour = UIAnimator.GetBehaviour<BehaviourCallbacks>();
			if(behaviour!=null)
				behaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Hidden"), StartAsSelectedHidden);
		}
		Show(false);
	}
	
	/// <summary>
	/// Runs on the first entry into Hidden: clears StartAsHidden, then unregisters itself by
	/// passing a null callback.
	/// </summary>
	public void StartAsSelectedHidden(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool("StartAsHidden",false);
		bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Hidden"), null);
	}

	/// <summary>
	/// Polls layer 0 once per frame until every active animator is in Shown. Inactive animators are
	/// ignored, and an empty list finishes after one frame.
	/// </summary>
	IEnumerator ShowCoroutine()
	{
		bool allFinished = false;

		while(!allFinished)
		{
			allFinished = true;
			foreach(Animator UIAnimator in UIAnimators)
			{
				if(!UIAnimator.GetCurrentAnimatorStateInfo(0).IsName("Shown") && UIAnimator.gameObject.activeInHierarchy)
				{
					allFinished = false;
				}
			}
			yield return new WaitForEndOfFrame();
		}

		if(OnShown!=null)
		{
			OnShown(this);
		}
	}

	/// <summary>
	/// Checks layer 0 only and skips null entries, so an empty or all-null list counts as shown.
	/// </summary>
	public bool IsShown()
	{
		bool allFinished = true;
		foreach(Animator UIAnimator in UIAnimators)
		{
			if(UIAnimator!=null)
			{
				if(!UIAnimator.GetCurrentAnimatorStateInfo(0).IsName("Shown"))
				{
					allFinished = false;
					break;
				}
			}
		}
		return allFinished;
	}

	/// <summary>
	/// Same rule as IsShown, applied to the Hidden state.
	/// </summary>
	public bool IsHidden()
	{
		bool allFinished = true;
		foreach(Animator UIAnimator in UIAnimators)
		{
			if(UIAnimator!=null)
			{
				if(!UIAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"))
				{
					allFinished = false;
					break;
				}
			}
		}
		return allFinished;
	}

	/// <summary>
	/// Unlike ShowCoroutine, this waits on inactive animators too, skipping only null entries.
	/// </summary>
	IEnumerator HideCoroutine()
	{
		bool allFinished = false;
		
		while(!allFinished)
		{
			allFinished = true;
			foreach(Animator UIAnimator in UIAnimators)
			{
				if(UIAnimator!=null)
				{
					if(!UIAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"))
					{
						allFinished = false;
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}

		if(OnHidden!=null)
		{
			OnHidden(this);
		}
	}

	/// <summary>
	/// When several animators share the name, the last match is removed.
	/// </summary>
	public void RemoveController(string id)
	{
		Animator removeThis = null;
		foreach(Animator UIAnimator in UIAnimators)
		{
			if(UIAnimator.name == id)
			{
				removeThis = UIAnimator;
			}
		}
		if(removeThis != null)
		{
			UIAnimators.Remove(removeThis);
			UIAnimators.TrimExcess();
		}
	}

	public void Show(bool yes)
	{
		Showing = yes;

		foreach(Animator UIAnimator in UIAnimators)
		{
			if(UIAnimator!=null)
			{
				UIAnimator.SetBool("Show", yes);
			}
		}

		// An iterator cannot restart, so both directions' coroutines are stopped and this
		// direction's is rebuilt for this use.
		if(hideRoutine!=null)
		{
			hideRoutine.Stop();
		}
		if(showRoutine!=null)
		{
			showRoutine.Stop();
		}
		if(yes)
		{
			showRoutine = new ManagedCoroutine (ShowCoroutine ());
		}
		else
		{
			hideRoutine = new ManagedCoroutine (HideCoroutine ());
		}

		// Without a subscriber, the new routine is built but never started.
		if(yes && OnShown!=null)
		{
			StartCoroutine (showRoutine.Start());
		}
		else if(!yes && OnHidden!=null)
		{
			StartCoroutine (hideRoutine.Start());
		}
	}

	/// <summary>
	/// Jumps every animator straight to the named state, bypassing the Show transition.
	/// </summary>
	public void ForceState(string state, int layer = 0)
	{
		foreach(Animator UIAnimator in UIAnimators)
		{
			if(UIAnimator!=null)
			{
				UIAnimator.Play(state, layer);
			}
		}
	}

}
