/*
 * Yes/no window that asks for a rating. It hides itself in Awake and shows or hides through the
 * inherited animator's "Enter" flag.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PleaseRateUs : SystemWindow
{
  
    public static PleaseRateUs Singleton;

    RateUs rateUs;
    public SceneCreator sc;
    public SceneCreator SC
    {
        get
        {
            // SC looks up the SceneCreator in the scene on first use and caches it.
            if (sc == null)
            {
                sc = FindObjectOfType<SceneCreator>();
            }

            return sc;
        }
    }

    protected override void Awake()
    {
        rateUs = this.GetComponentInChildren<RateUs>();
        // The singleton is set before the object is deactivated, so other code can still reach the
        // window while it is hidden.
        Singleton = this;
        base.Awake();

        this.gameObject.SetActive(false);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnShown()
    {
        base.OnShown();
    }

    /// <summary>
    /// The object is activated even when yes is false, so the animator can play the exit
    /// transition.
    /// </summary>
    public void Show(bool yes)
    {
        this.gameObject.SetActive(true);
        this.enabled = true;
        animator.SetBool("Enter", yes);
    }

    protected override void OnEnter()
    {
        base.OnEnter();

    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    public void OnPressYes()
    {
        // The rating action on the child RateUs component runs first, then the window closes.
        rateUs.OnRateUs();
        Show(false);
    }

    public void OnPressNo()
    {
        Show(false);
    }
    

}
