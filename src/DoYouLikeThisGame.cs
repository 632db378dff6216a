/*
 * A yes/no prompt window whose answer decides what follows it. Show sets the animator's Enter flag
 * to open or close the window, and either button closes it. When the close finishes, OnHidden
 * opens the PleaseRateUs window only if yes was pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoYouLikeThisGame : SystemWindow {
    public static DoYouLikeThisGame Singleton;
    public SceneCreator sc;
    bool pressedYes;

    public SceneCreator SC {
        get {
            if (sc == null) {
                sc = Object.FindObjectOfType<SceneCreator>();
            }
            return sc;
        }
    }
    protected override void Awake() {
        Singleton = this;
        base.Awake();
        // Singleton is assigned before the object is deactivated, so the window can still be
        // reached while hidden.
        gameObject.SetActive(false);
    }

    public override void OnEnable() {
        base.OnEnable();
    }

    public override void OnDisable() {
        base.OnDisable();
    }
    protected override void OnShown() {
        base.OnShown();
    }

    public void Show(bool yes) {
        if(yes) {
            // Opening clears the previous answer, while closing keeps it so OnHidden can still
            // read it.
            pressedYes = false;
        }
        gameObject.SetActive(true);
        enabled = true;
        animator.SetBool("Enter", yes);
    }

    protected override void OnEnter() {
        base.OnEnter();
    }

    protected override void OnHidden() {
        base.OnHidden();
        // Runs after the hide finishes, so the rating window appears only once this one is gone.
        if(pressedYes) {
            PleaseRateUs.Singleton.Show(true);
        }
    }

    public void OnPressYes() {
        pressedYes = true;
        Show(false);
    }

    public void OnPressNo() {
        pressedYes = false;
        Show(false);
    }
}
