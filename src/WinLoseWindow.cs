/*
 * Shows a win or lose panel driven by an Animator. Show with arguments registers the animator
 * state callbacks, activates either the win or the lose objects, and sets the text and the audio
 * clip. After the wait, the parameterless Show plays the clip and sets "show" to true, and Hide
 * sets it to false.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WinLoseWindow : SystemWindow
{
    public Text ExplainText;
    public List<GameObject> winGO;
    public List<GameObject> loseGO;
    public LocalizationMgr mgr;
    public AudioClip Won;
    public AudioClip Lost;
    public AudioSource WinLoseAudio;
    protected override void Awake()
    {
        base.Awake();
        mgr = FindObjectOfType<LocalizationMgr>();
        animator = GetComponent<Animator>();
    }

    public void Show(bool win, string explainText, float waitingTime = 1.0f)
    {
        bh = animator.GetBehaviour<BehaviourCallbacks>();
        if (bh != null)
        {
            // Called on every Show, keyed by hashes of state names, so entering those states calls
            // the matching handlers.
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHidden);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnEnter"), OnEnter);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnIddle"), OnIddle);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnExit"), OnStartToHide);
        }
        // The two groups are exclusive: the win objects are active only on a win and the lose
        // objects only on a loss.
        for (int i = 0; i < winGO.Count; i++)
        {
            winGO[i].SetActive(win);
        }
        for (int i = 0; i < loseGO.Count; i++)
        {
            loseGO[i].SetActive(!win);
        }
        ExplainText.text = explainText;
        if (WinLoseAudio != null)
            WinLoseAudio.clip = win ? Won : Lost;
        // Calls the parameterless Show by name after waitingTime seconds.
        Invoke("Show", waitingTime);
    }

    protected override void OnShown() {
        base.OnEnter();
    }
    void Show()
    {
        if (WinLoseAudio != null)
            WinLoseAudio.Play();
        animator.SetBool("show", true);
    }

    public void Hide()
    {
        animator.SetBool("show", false);
    }
}
